/*
 * Lays a masked text box over a date picker so a date can be typed, picked or left blank. Typed
 * text is parsed when the box validates and is pushed into the picker through SetValue, while a
 * date picked in the picker is written back as text; _doNotChangeText keeps these two paths from
 * rewriting each other. Blank text counts as a valid, empty date, and FormattedText then returns
 * an empty string. The constructor derives both the mask and a digit-only format pattern from the
 * current culture's short date pattern.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace HipaaCustomControls
{
    [ToolboxBitmap(typeof(DateTimePicker))]
    public partial class DatePickerWithNull : UserControl
    {
        #region var
        /// <summary>
        /// One-shot flag. Set it before changing dtpDate.Value in code so dtpDate_ValueChanged
        /// skips rewriting txtDate once; the handler clears it, and txtDateValidating clears it
        /// too, since setting the value it already holds raises no ValueChanged.
        /// </summary>
        private bool _doNotChangeText = false;
        private readonly char[] _delimiters = new char[] { '/', ' ', '.', '-' };
        /// <summary>
        /// Date format string with the separators removed, so the digits it produces fill the
        /// mask's digit slots in order.
        /// </summary>
        private readonly string _pattern;
        #endregion

        #region constructors
        public DatePickerWithNull()
        {
            InitializeComponent();

            base.Font = txtDate.Font;
            dtpDate.Format = DateTimePickerFormat.Short;
            _pattern = "";

            string mask = "";
            string shortPattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // Single-letter day and month codes are widened so every part has a fixed width.
            // Example: M/d/yyyy becomes MM/dd/yyyy, which gives the mask 00/00/0000 and the
            // pattern MMddyyyy.
            if (!shortPattern.Contains("dd"))
                shortPattern = shortPattern.Replace("d", "dd");
            if (!shortPattern.Contains("MM"))
                shortPattern = shortPattern.Replace("M", "MM");
            foreach (char c in shortPattern)
            {
                // Each delimiter becomes a / in the mask, which MaskedTextBox shows as the
                // culture's date separator; any other character becomes one digit slot.
                if (_delimiters.Contains(c))
                    mask += "/";
                else
                {
                    _pattern += c.ToString();
                    mask += "0";
                }
            }
            txtDate.Mask = mask;
        }
        #endregion

        #region public
        public DateTime Value
        {
            get
            {
                // After blank text is validated the picker holds the current date, so this value
                // cannot tell blank from today; Text or FormattedText can.
                return dtpDate.Value.Date;
            }
        }

        public override string Text
        {
            get
            {
                // Trimming the delimiters makes text made only of separators and spaces read as an
                // empty string.
                return txtDate.Text.Trim(_delimiters);
            }
            set
            {
                // Values without / or . are read as compact year-first dates: eight digits in
                // yyyyMMdd order are rearranged to MM/dd/yyyy and six digits in yyMMdd order to
                // MM/dd/yy, then parsed with en-US rules.
                if (!value.Contains("/") && !value.Contains("."))
                {
                    string v;

                    if (value.Length == 8)
                        v = value.Substring(4, 2) + "/" + value.Substring(value.Length - 2, 2) + "/" + value.Substring(0, 4);
                    else
                    {
                        if (value.Length == 6)
                            v = value.Substring(2, 2) + "/" + value.Substring(value.Length - 2, 2) + "/" + value.Substring(0, 2);
                        else
                            v = value;
                    }

                    DateTime d;
                    CultureInfo enUsCulture = CultureInfo.CreateSpecificCulture("en-US");
                    if (DateTime.TryParse(v, enUsCulture, DateTimeStyles.None, out d))
                    {
                        SetValue(d);
                    }
                    else
                        txtDate.Text = v;
                }
                else
                    txtDate.Text = value;

                // Validates silently, so unparseable text is cleared without a message.
                txtDateCheck();
            }
        }

        public string FormattedText
        {
            get
            {
                // Blank text means no date; otherwise the picker's value is returned as yyyyMMdd.
                if (txtDate.Text.Trim(_delimiters) == "")
                {
                    return "";
                }
                else
                    return dtpDate.Value.ToString("yyyyMMdd");
            }
        }
        #endregion

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                txtDate.Font = value;
                dtpDate.Font = value;
            }
        }

        public override Color BackColor
        {
            get { return txtDate.BackColor; }
            set
            {
                txtDate.BackColor = value;
                base.BackColor = value;
            }
        }
        public override Color ForeColor
        {
            get { return txtDate.ForeColor; }
            set
            {
                txtDate.ForeColor = value;
                base.ForeColor = value;
            }
        }

        private void dtpDate_SizeChanged(object sender, EventArgs e)
        {
            // The text box sits on top of the picker and is kept 33 pixels narrower, leaving the
            // picker's right part uncovered; at widths of 33 or less the size is left unchanged.
            if (dtpDate.Width > 33)
                txtDate.Size = new Size(dtpDate.Width - 33, dtpDate.Height);
        }

        private void txtDateCheck()
        {
            txtDateValidating(false);
        }

        private bool txtDateValidating(bool showMessages)
        {
            if (txtDate.Text.Trim(_delimiters) == "")
            {
                _doNotChangeText = true;
                dtpDate.Value = DateTime.Now;
                _doNotChangeText = false;
                return true;
            }

            DateTime result;
            // Typed text is parsed with the current culture, unlike the en-US parsing in the Text
            // setter.
            if (!DateTime.TryParse(txtDate.Text, out result))
            {
                if (showMessages)
                    MessageBox.Show("Value " + txtDate.Text + " is not recognized as date.");
                txtDate.Text = "";
                // A false result makes txtDate_Validating cancel, so focus stays in the box.
                return false;
            }

            try
            {
                _doNotChangeText = true;
                SetValue(result);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                _doNotChangeText = true;
                // A date the picker refuses, such as one before its minimum, is retried in the
                // current year with the same month and day.
                SetValue(new DateTime(DateTime.Now.Year, result.Month, result.Day, 0, 0, 0));
            }
            catch (Exception ex)
            {
                if (showMessages)
                    MessageBox.Show(ex.Message, ex.GetType().ToString());
                txtDate.Text = "";
                return false;
            }
            finally
            {
                _doNotChangeText = false;
            }

            return true;
        }

        private void txtDate_Validating(object sender, CancelEventArgs e)
        {
            e.Cancel = !txtDateValidating(true);
        }

        private void dtpDate_ValueChanged(object sender, EventArgs e)
        {
            // A user pick rewrites the text; a value set in code with the flag raised skips that
            // rewrite once.
            if (_doNotChangeText)
                _doNotChangeText = false;
            else
                txtDate.Text = dtpDate.Value.ToString(_pattern);
        }
        public void SetValue(DateTime value)
        {
            dtpDate.Value = value;
            // Writing the text here as well keeps it in step when the new value equals the old one
            // and no ValueChanged is raised.
            txtDate.Text = dtpDate.Value.ToString(_pattern);
        }
    }
}
