/*
 * Drives LoginViewModel against the fixture's server the way the login screen does: activation,
 * authentication, the choice of establishment and configuration, and loading that configuration.
 * Each test builds its own context and view model. Run turns the model's Completed events into a
 * blocking wait. Refusals are checked where the model reports them: in the event's Failed flag, in
 * ResponseTaskError or TaskError, and in the context's activation states.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EServiceProxy;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>The login job through LoginViewModel, joined as LoginActivity joins it.</summary>
    [Collection("EService")]
    public class LoginTests
    {
        private readonly EServiceFixture fixture;
        public LoginTests(EServiceFixture fixture) { this.fixture = fixture; }

        private LoginViewModel CreateViewModel(TestApplicationContext context, EServiceConnection connection = null)
        {
            var viewModel = new LoginViewModel();
            // The connection defaults to the fixture's, so a test can pass one with another
            // lifeid.
            viewModel.Initialize(connection ?? fixture.Connect(), new EServiceProxy.EServiceProxy(), context);
            viewModel.DeviceName = "test device";
            return viewModel;
        }

        /// <summary>Starts the operation and waits for its Completed event.</summary>
        private static AsyncOperationEventArgs Run(Action start, Action<EventHandler<AsyncOperationEventArgs>> subscribe)
        {
            var done = new TaskCompletionSource<AsyncOperationEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler is attached before start is called, so a completion raised at once is
            // not missed; TrySetResult ignores any second raise.
            subscribe((sender, e) => done.TrySetResult(e));
            start();
            // Waits at most 60 seconds, so the test fails instead of hanging when the event never
            // comes.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(60)), "the Completed event was not raised");
            return done.Task.Result;
        }

        [Fact]
        public void ActivationIsRefusedAndTheModulesSaySo()
        {
            var context = fixture.CreateContext();
            var viewModel = CreateViewModel(context);

            var e = Run(viewModel.Activate, h => viewModel.ActivationCompleted += h);

            // Activation completes without failure even though the sample licence grants nothing:
            // both modules read NoLicense and no module reads Activated.
            Assert.False(e.Failed);
            Assert.Equal(ActivationState.NoLicense, context.GetActivationState(ApplicationModule.Patients));
            Assert.Equal(ActivationState.NoLicense, context.GetActivationState(ApplicationModule.Documentation));
            Assert.DoesNotContain(Enum.GetValues(typeof(ApplicationModule)).Cast<ApplicationModule>(),
                m => context.GetActivationState(m) == ActivationState.Activated);
        }

        [Fact]
        public void AuthenticationFillsUserEstablishmentsAndConfigurations()
        {
            var context = fixture.CreateContext();
            var viewModel = CreateViewModel(context);

            var e = Run(viewModel.Authenticate, h => viewModel.AuthenticationCompleted += h);

            Assert.False(e.Failed);
            Assert.True(viewModel.IsAuthenticated);
            Assert.Equal("Hartmann", context.UserInfo.Surname);
            Assert.Equal(2, context.UserInfo.MedicalSpecialities.Length);
            Assert.Equal(new[] { "Gemeinschaftspraxis Hartmann & Brandt", "Hauptpraxis Lindenstraße", "Zweigpraxis Am Markt" },
                viewModel.Establishments.Select(x => x.Name));
            Assert.Equal(new[] { "Standard", "Chirurgie" }, viewModel.UserConfigurations.Select(x => x.Name));

            // choice of establishment and configuration, as the login screen makes it
            viewModel.SelectedEstablishment = viewModel.Establishments.Single(x => x.Id == 11);
            // Choosing establishment 11 sets the context's selected practice, here practice 1.
            Assert.Equal(1, context.SelectedPractice.Id);
            viewModel.ConfigurationId = viewModel.UserConfigurations.Single(x => x.Name == "Chirurgie").Id;
            // ConfigurationId is set first because LoadConfiguration loads the chosen
            // configuration; its response lists the patient file types, among them OP for
            // Chirurgie.
            e = Run(viewModel.LoadConfiguration, h => viewModel.LoadConfigurationCompleted += h);

            Assert.False(e.Failed);
            Assert.Contains(((PatientFileTypesResponse)e.Response).PatientFileTypes, x => x.Type == "OP");
        }

        [Fact]
        public void WrongPasswordLeavesTheUserUnauthenticated()
        {
            var context = fixture.CreateContext("falsch");
            var viewModel = CreateViewModel(context);

            var e = Run(viewModel.Authenticate, h => viewModel.AuthenticationCompleted += h);

            // A wrong password is an ordinary completion, not a failure: the user stays
            // unauthenticated and neither UserInfo nor the establishments are filled.
            Assert.False(e.Failed);
            Assert.False(viewModel.IsAuthenticated);
            Assert.Null(context.UserInfo);
            Assert.Null(viewModel.Establishments);
        }

        [Fact]
        public void RefusedCommandReachesTheCompletedEventAsFailed()
        {
            var context = fixture.CreateContext("falsch");
            var viewModel = CreateViewModel(context);
            viewModel.ConfigurationId = 1;
            IResponse refused = null;
            // The refused response reaches ResponseTaskError as well as the Completed event, and
            // both carry the same object.
            viewModel.ResponseTaskError += (sender, info) => refused = info.Response;

            var e = Run(viewModel.LoadConfiguration, h => viewModel.LoadConfigurationCompleted += h);

            Assert.True(e.Failed);
            Assert.Same(refused, e.Response);
            Assert.Equal(ErrorCode.E401_Unauthorized, refused.ResponseInfo.ErrorCode);
            Assert.Equal("Benutzername oder Passwort ist falsch.", refused.ResponseInfo.Error.UserMessage);
        }

        [Fact]
        public void ConnectionsToTwoPracticesSendToTheirOwnPractice()
        {
            var first = fixture.Connect();
            // The first connection opens its session while the server still answers with the
            // sample practice.
            first.OpenSession();
            var data = fixture.Server.Data;
            string lifeId, practiceUid;
            // The server's lifeId and practiceUid are swapped under data.Gate so the second
            // connection opens a session for another practice; the finally block puts them back
            // even if opening throws.
            lock (data.Gate)
            {
                lifeId = data.LifeId;
                practiceUid = data.PracticeUid;
                data.Root["lifeId"] = "9400001";
                data.Root["practiceUid"] = "second-practice";
            }
            try
            {
                new EServiceConnection() { ConnectionString = "server=" + fixture.Server.Server + ";lifeid=9400001" }.OpenSession();
            }
            finally
            {
                lock (data.Gate)
                {
                    data.Root["lifeId"] = lifeId;
                    data.Root["practiceUid"] = practiceUid;
                }
            }

            // Activating over the first connection after the second one was opened must still
            // succeed, so each connection keeps its own practice.
            var response = new EServiceProxy.EServiceProxy().Activate(first, "test-device", "test device", new[] { "92" });

            Assert.False(response.ResponseInfo.Failed);
        }

        [Fact]
        public void UnknownLifeIdEndsInAnAuthenticationError()
        {
            var context = fixture.CreateContext();
            var connection = new EServiceConnection() { ConnectionString = "server=" + fixture.Server.Server + ";lifeid=9400000" };
            var viewModel = CreateViewModel(context, connection);
            Task failedTask = null;
            viewModel.TaskError += (sender, task) => failedTask = task;

            // An unknown lifeid fails before any response arrives. The event has no Response,
            // TaskError gets the faulted task with an AuthenticationException inside, and the
            // activation state stays Unknown.
            var e = Run(viewModel.Activate, h => viewModel.ActivationCompleted += h);

            Assert.True(e.Failed);
            Assert.Null(e.Response);
            Assert.IsType<AuthenticationException>(failedTask.Exception.InnerException);
            Assert.Equal(ActivationState.Unknown, context.GetActivationState(ApplicationModule.Patients));
        }

        [Fact]
        public void CancelledRequestIsATaskError()
        {
            var viewModel = new LoginViewModel();
            Task failedTask = null;
            viewModel.TaskError += (sender, task) => failedTask = task;
            var cancelled = Task.FromCanceled<PracticesResponse>(new CancellationToken(true));

            // ValidateTask works without Initialize: a cancelled task yields false and is handed
            // to TaskError as the same instance.
            Assert.False(viewModel.ValidateTask(cancelled));
            Assert.Same(cancelled, failedTask);
        }
    }
}
