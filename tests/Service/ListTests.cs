/*
 * Reads the day's appointment, waiting and recall lists from the fixture's server through
 * EServiceProxy. It first asks for the lists of a practice and configuration, then for the items
 * of one list by its id. The expected names and counts are those of the sample practice.
 */
using System;
using System.Linq;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Service
{
    /// <summary>The day's appointment, waiting and recall lists through EServiceProxy, as MainActivity and the list fragments ask for them.</summary>
    [Collection("EService")]
    public class ListTests
    {
        private readonly EServiceFixture fixture;
        public ListTests(EServiceFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void ReadsTheListsOfTheDayAndTheirItems()
        {
            var proxy = new EServiceProxy.EServiceProxy();
            var connection = fixture.Connect();
            var credentials = fixture.CreateContext().GetServiceCredentials();
            DateTime today = DateTime.Today;
            // Practice and configuration 1 belong to the sample practice, and each query covers
            // only today.
            const long practiceId = 1, configurationId = 1;

            // Single also asserts that there is exactly one appointment list for the day.
            var appointmentList = proxy.GetAppointmentLists(connection, credentials, practiceId, configurationId, today, today).AppointmentLists.Single();
            Assert.Equal(4, appointmentList.ItemCount);
            var appointments = proxy.GetAppointmentListItems(connection, credentials, appointmentList.Id, today, today).AppointmentListItems;
            // The items are ordered by appointment time before the check, so the server's order
            // does not matter.
            Assert.Equal(new[] { "Mustermann", "Mustermann", "Wagner", "Neumann" }, appointments.OrderBy(x => x.Appointment).Select(x => x.Surname));
            Assert.All(appointments, x => Assert.Equal(today, x.Appointment.Value.Date));
            // One appointment has no patient id, so the item's PatientId must allow null.
            Assert.Null(appointments.Single(x => x.Surname == "Neumann").PatientId);

            var waitingLists = proxy.GetWaitingLists(connection, credentials, practiceId, configurationId, today, today).WaitingLists;
            Assert.Equal(new[] { "Wartezimmer Hauptpraxis", "Wartezimmer Zweigpraxis" }, waitingLists.Select(x => x.Name));
            var waiting = proxy.GetWaitingListItems(connection, credentials, waitingLists.First().Id, today, today).WaitingListItems;
            Assert.Equal(3, waiting.Count());
            // Single also asserts that exactly one of the three waiting items is an emergency.
            var emergency = waiting.Single(x => x.Emergency);
            Assert.Equal("Schulz", emergency.Surname);
            Assert.Equal((short)10, emergency.MaxWaitingTime);

            var recallList = proxy.GetRecallLists(connection, credentials, practiceId, configurationId, today, today).RecallLists.First(x => x.Name == "Recall Vorsorge");
            var recalls = proxy.GetRecallListItems(connection, credentials, recallList.Id, today, today).RecallListItems;
            // The descriptions are sorted first, since the test does not fix the order of the
            // items.
            Assert.Equal(new[] { "Check-up 35 fällig", "DMP Diabetes Folgedokumentation" }, recalls.Select(x => x.Description).OrderBy(x => x));
        }
    }
}
