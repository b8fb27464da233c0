/*
 * Checks how the nullable date picker reads typed text under the current thread's culture: dates
 * show in that culture's short format while FormattedText stays yyyyMMdd, and text that is empty
 * or holds no valid date shows nothing. Each test sets the culture before creating the picker, and
 * since xUnit creates a new instance for every test, Dispose puts back the culture captured when
 * that instance was made.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HipaaCustomControls;
using Xunit;

namespace Tests
{
    public class DatePickerWithNullTests : IDisposable
    {
        /// <summary>
        /// Captured when the test instance is created, before any Picker call changes the thread's
        /// culture.
        /// </summary>
        readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public void Dispose() => Thread.CurrentThread.CurrentCulture = _culture;

        static DatePickerWithNull Picker(string culture)
        {
            // Set before the control is created, so both its creation and every later parse run
            // under this culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            return new DatePickerWithNull();
        }

        [Theory]
        [InlineData("en-US", "20240131", "01/31/2024")]
        [InlineData("en-US", "240131", "01/31/2024")]
        [InlineData("en-US", "01/31/2024", "01/31/2024")]
        [InlineData("de-DE", "20240131", "31.01.2024")]
        public void DatesShowInCultureOrderAndFormatAsYyyyMMdd(string culture, string typed, string shown)
        {
            var picker = Picker(culture);
            // "20240131" and "240131" are taken as year-month-day, while "01/31/2024" is read in
            // en-US order; each ends on 31 January 2024.
            picker.Text = typed;

            Assert.Equal(shown, picker.Text);
            // FormattedText does not depend on the culture: the same date gives "20240131" under
            // both en-US and de-DE.
            Assert.Equal("20240131", picker.FormattedText);
        }

        // The same date entered again raises no ValueChanged; a date then picked from the drop-down
        // still shows in the text.
        [Fact]
        public void DropDownChoiceAfterTheSameDateShowsInTheText()
        {
            var picker = Picker("en-US");
            picker.Text = "20240131";
            picker.Text = "01/31/2024";

            // The drop-down is the private field dtpDate, reached by reflection; setting its Value
            // stands for a user's pick.
            var dropDown = (DateTimePicker)typeof(DatePickerWithNull).GetField("dtpDate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
            dropDown.Value = new DateTime(2024, 2, 15);

            Assert.Equal("02/15/2024", picker.Text);
        }

        [Theory]
        [InlineData("")]
        [InlineData("13/45/2024")]
        [InlineData("abc")]
        public void EmptyOrNoDateGivesEmptyText(string typed)
        {
            // "13/45/2024" has an invalid month and day and "abc" holds no date, so both end like
            // "" with empty text and empty FormattedText.
            var picker = Picker("en-US");
            picker.Text = typed;

            Assert.Equal("", picker.Text);
            Assert.Equal("", picker.FormattedText);
        }
    }
}
