using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    /// <summary>
    /// Login View model. Is authoritative regarding the application activation and login process, and provides and stores all 
    /// information relevant for defining and authenticating a mobile device.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region M1 Mobile Context representation

        /// <summary>
        /// Reads go through Context and writes go through InternalContext. The other context-backed
        /// properties in this region follow the same split.
        /// </summary>
        public string DeviceId 
        {
            get
            {
                return this.Context.DeviceId;
            }

            set
            {
                this.InternalContext.DeviceId = value;
            }
        }

        /// <summary>
        /// Unlike its neighbours, DeviceName lives only on this view model and not in the context.
        /// Activate sends it along with DeviceId.
        /// </summary>
        public string DeviceName { get; set; }

        public string User
        {
            get
            {
                return this.Context.User;
            }

            set
            {
                this.InternalContext.User = value;
            }
        }

        public string Password
        {
            get
            {
                return this.Context.Password;
            }

            set
            {
                this.InternalContext.Password = value;
            }
        }

        public EmployeeInfo UserInfo
        {
            get
            {
                return this.Context.UserInfo;
            }

            set
            {
                this.InternalContext.UserInfo = value;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                return this.Context.IsAuthenticated;
            }

            // Only Authenticate changes this flag, and it does so from its continuation.
            private set
            {
                this.InternalContext.IsAuthenticated = value;
            }
        }

        public long ConfigurationId
        {
            get
            {
                return this.Context.ConfigurationId;
            }

            set
            {
                this.InternalContext.ConfigurationId = value;
            }
        }

        /// <summary>
        /// The selected establishment; also determines the selected practice it belongs to.
        /// </summary>
        public Practice SelectedEstablishment
        {
            get
            {
                return this.Context.SelectedEstablishment;
            }

            // The establishment is stored first, then its owning practice is looked up in
            // loadedPractices. Before Authenticate has loaded practices, or when the value is
            // null, SelectedPractice is set to null.
            set
            {
                this.InternalContext.SelectedEstablishment = value;
                if (this.loadedPractices != null && value != null)
                    this.SelectedPractice = Practice.FindSuperiorPractice(this.loadedPractices, value);
                else
                    this.SelectedPractice = null;
            }
        }

        /// <summary>
        /// The practice the selected establishment belongs to.
        /// </summary>
        public Practice SelectedPractice
        {
            get
            {
                return this.Context.SelectedPractice;
            }

            private set
            {
                this.InternalContext.SelectedPractice = value;
            }
        }

        #endregion

        /// <summary>
        /// All practices and their establishments returned by the GetPractices request, ordered by name.
        /// </summary>
        public IEnumerable<Practice> Establishments { get; private set; }
        /// <summary>
        /// Holds the practices exactly as GetPractices returned them, with establishments still
        /// nested. SelectedEstablishment needs this shape to find an establishment's superior
        /// practice. Establishments is the flattened, sorted view of the same data.
        /// </summary>
        private IEnumerable<Practice> loadedPractices;

        public IEnumerable<UserConfigurationInfo> UserConfigurations { get; private set; }



        #region Events

        /// <summary>
        /// Event fired when login (authentication) has been started. Should be used for showing a busy indicator.
        /// </summary>
        public event EventHandler AuthenticationStarted;

        /// <summary>
        /// Event fired when login (authentication) has actually completed. Should be used hiding a busy indicator.
        /// Note that the overall login process is not completed until a valid configuration has been selected.
        /// </summary>
        public event EventHandler<AsyncOperationEventArgs> AuthenticationCompleted;

        public event EventHandler ActivationStarted;
        public event EventHandler<AsyncOperationEventArgs> ActivationCompleted;



        private void OnLoadConfigurationStarted()
        {
            if (this.LoadConfigurationStarted != null)
            {
                this.LoadConfigurationStarted(this, new EventArgs());
            }
        }

        private void OnLoadConfigurationCompleted(bool failed, IResponse response)
        {
            if (this.LoadConfigurationCompleted != null)
            {
                this.LoadConfigurationCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }

        private void OnAuthenticationStarted()
        {
            if (this.AuthenticationStarted != null)
            {
                this.AuthenticationStarted(this, new EventArgs());
            }
        }

        private void OnAuthenticationCompleted(bool failed, IResponse response)
        {
            if (this.AuthenticationCompleted != null)
            {
                this.AuthenticationCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }

        private void OnActivationStarted()
        {
            if (this.ActivationStarted != null)
            {
                this.ActivationStarted(this, new EventArgs());
            }
        }

        private void OnActivationCompleted(bool failed, IResponse response)
        {
            if (this.ActivationCompleted != null)
            {
                this.ActivationCompleted(this, new AsyncOperationEventArgs(failed, response));
            }
        }
        #endregion

        #region Service functions

        public event EventHandler LoadConfigurationStarted;
        public event EventHandler<AsyncOperationEventArgs> LoadConfigurationCompleted;

        /// <summary>
        /// Loads the configuration (filetypes) applicable to the user configuration, e.g. as it was reported by GetEmployeeInfo in authentication.
        /// </summary>
        public void LoadConfiguration()
        {
            // The request runs on a task. The completed event is raised from the continuation, so
            // handlers may run off the calling thread.
            this.OnLoadConfigurationStarted();
            Task<PatientFileTypesResponse> task = Task.Factory.StartNew<PatientFileTypesResponse>(() =>
            {
                return this.DataService.GetPatientFileTypes(this.ServiceConnection, this.Context.GetServiceCredentials(), this.ConfigurationId);
            });

            task.ContinueWith((t) =>
            {
                bool failed = !this.ValidateTask(t);
                // Reading Result on a faulted task throws, so a null response is passed instead.
                this.OnLoadConfigurationCompleted(failed, t.IsFaulted ? null : t.Result);
            });
        }

        /// <summary>
        /// Activates this mobile with the server, stores the reported module activation states and checks the server API compatibility.
        /// </summary>
        public void Activate()
        {
            this.OnActivationStarted();

            Task<ActivateResponse> task = Task.Factory.StartNew<ActivateResponse>(() =>
            {
                return this.DataService.Activate(this.ServiceConnection, this.DeviceId, this.DeviceName,
                    new string[]{this.Context.GetModuleId(ApplicationModule.Patients),
                                      this.Context.GetModuleId(ApplicationModule.Documentation)});
            });

            task.ContinueWith((t) =>
            {
                bool failed = !this.ValidateTask(t);

                if (failed)
                {
                    // On failure every module's activation state is reset, so no module stays
                    // activated from an earlier run.
                    this.Context.ResetActivationStates();
                }
                else
                {
                    foreach (var info in t.Result.Activations)
                    {
                        this.Context.SetActivationState(info.Module, info.State);
                    }

                    // The API check runs only after a successful activation. A mismatch is
                    // reported separately and does not mark the activation as failed.
                    var compare = this.DataService.CompareServerApi(t.Result.SupportedApis);
                    if (compare != ApiCompareResult.Equal)
                        this.OnPatientApiCompatibilityIssue(compare);
                }

                this.OnActivationCompleted(failed, t.IsFaulted ? null : t.Result);
            });
        }

        /// <summary>
        /// Authenticates the user (again if the user logged out) with the server and retrieves employee info, practices and establishments and user configurations.
        /// Validates provided user credentials as well as provided device information. This function immediatly returns and its execution signals will
        /// notify if it is running/has been completed and if it failed or was sucessful.
        /// </summary>
        public void Authenticate()
        {
            // The flag is cleared before the request starts, so observers never see the previous
            // session's state while validation runs.
            this.IsAuthenticated = false;
            this.OnAuthenticationStarted();

            var task = Task.Factory.StartNew<ValidateResponse>(() =>
                {
                    return this.DataService.ValidateUser(this.ServiceConnection, this.Context.GetServiceCredentials());
                });

            task.ContinueWith((t) =>
                {
                    bool failed = !this.ValidateTask(t);
                    if (failed)
                    {
                        this.IsAuthenticated = false;
                    }
                    else
                    {
                        this.IsAuthenticated = t.Result.Valid;
                        if (this.IsAuthenticated)
                        {
                            // The follow-up requests run one after another inside the
                            // continuation. Each one is made only if the previous one succeeded.
                            var employeeInfoResponse = this.DataService.GetEmployeeInfo(this.ServiceConnection, this.Context.GetServiceCredentials());
                            // If employee info fails, a placeholder holding just the user name is
                            // stored. Practices and configurations are then not requested, and
                            // Establishments and UserConfigurations keep their earlier values.
                            if (employeeInfoResponse.ResponseInfo.Failed)
                                this.Context.UserInfo = new EmployeeInfo() { User = this.Context.User };
                            else
                            {
                                this.Context.UserInfo = employeeInfoResponse.EmployeeInfo;
                                var practicesResponse = this.DataService.GetPractices(this.ServiceConnection, this.Context.GetServiceCredentials());
                                if (practicesResponse.ResponseInfo.Failed)
                                {
                                    this.Establishments = null;
                                    // A failed practices request raises an error but does not
                                    // change the failed flag. User configurations are not
                                    // requested in that case.
                                    this.OnResponseTaskError(t, practicesResponse);
                                }
                                else
                                {
                                    // This must be set before a SelectedEstablishment is assigned;
                                    // otherwise that setter cannot resolve the practice.
                                    this.loadedPractices = practicesResponse.Practices;
                                    this.Establishments = this.CreateEstablishmentList(loadedPractices);

                                    var userConfigurationsResponse = this.DataService.GetUserConfigurationInfos(this.ServiceConnection, this.Context.GetServiceCredentials());
                                    if (userConfigurationsResponse.ResponseInfo.Failed)
                                    {
                                        this.UserConfigurations = null;
                                        this.OnResponseTaskError(t, userConfigurationsResponse);
                                    }
                                    else
                                    {
                                        this.UserConfigurations = userConfigurationsResponse.UserConfigurations;
                                    }
                                }
                            }

                        }
                    }
                    // The failed flag reflects only the ValidateUser task. Invalid credentials
                    // arrive as failed = false with IsAuthenticated false.
                    this.OnAuthenticationCompleted(failed, t.IsFaulted ? null : t.Result);
                });
        }

        /// <summary>
        /// Creates an list containing all practices and their establishments, ordered by name.
        /// </summary>
        /// <param name="items">The practices/establishments to be listed.</param>
        /// <returns>The ordered list.</returns>
        private IEnumerable<Practice> CreateEstablishmentList(IEnumerable<Practice> items)
        {
            // Practices and establishments share the Practice type and are merged into one list.
            // For example, practice A with establishments B and C, plus practice D with none,
            // yields A, B, C, D sorted by name. OrderBy is deferred, so the sort runs again on
            // every enumeration.
            List<Practice> result = new List<Practice>();
            foreach (var practice in items)
            {
                result.Add(practice);
                // A null or empty establishment array adds nothing.
                if (practice.Establishments != null && practice.Establishments.Length > 0)
                    result.AddRange(practice.Establishments);
            }

            return result.OrderBy(x => x.Name);
        }

        #endregion

    }

}
