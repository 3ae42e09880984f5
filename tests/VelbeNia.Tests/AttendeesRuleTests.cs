/*
 * Checks the add-in's attendee rules: splitting and cleaning a semicolon-separated address string,
 * merging required and optional lists, and reading an appointment's recipients by type.
 */
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace VelbeNia.Tests
{
    /// <summary>
    /// The attendee rules that the calendar event and the pre-registration page rest on.
    /// </summary>
    public class AttendeesRuleTests
    {
        [Theory]
        [InlineData("a@x.com", "a@x.com")]
        [InlineData(" b@x.com; a@x.com;b@x.com;", "b@x.com;a@x.com")]
        [InlineData("", "")]
        public void GetAttendeesSplitsTrimsAndDropsRepeats(string mailIDs, string expected)
        {
            Assert.Equal(expected, string.Join(";", ThisAddIn.GetAttendees(mailIDs)));
        }

        [Fact]
        public void CombineAllAttendeesSortsRequiredAndOptionalIntoOneList()
        {
            // Unlike the plain split, the merged list is sorted and holds each address once.
            Assert.Equal(new[] { "a@x.com", "b@x.com", "c@x.com" }, ThisAddIn.CombineAllAttendees("c@x.com; a@x.com", "a@x.com;b@x.com"));
        }

        [Fact]
        public void GetAttendeesOfAnAppointmentReadsItsRequiredOrOptionalRecipients()
        {
            AppointmentItem item = new ApplicationClass().CreateItem(OlItemType.olAppointmentItem);
            item.RequiredAttendees = "a@x.com; b@x.com";
            item.OptionalAttendees = "c@x.com";
            // olTo reads the required attendees and olCC the optional ones.
            Assert.Equal("a@x.com;b@x.com", ThisAddIn.GetAttendees(item, OlMailRecipientType.olTo));
            Assert.Equal("c@x.com", ThisAddIn.GetAttendees(item, OlMailRecipientType.olCC));
        }
    }
}
