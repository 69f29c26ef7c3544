#region

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

#endregion

namespace ThetaWPF
{
    /// <summary>
    ///     Interaction logic for wpfMultilineInput.xaml
    /// </summary>
    public partial class wpfMultilineInput : Window
    {
        #region Private subobjects

        /// <summary>
        /// Stays null unless OK is clicked.
        /// </summary>
        private string[] enteredText;

        #endregion

        #region Constructor

        /// <summary>
        ///     default constructor
        /// </summary>
        public wpfMultilineInput()
        {
            //initialize it
            InitializeComponent();
        }


        /// <summary>
        ///     list of strings constructor
        /// </summary>
        /// <param name="str"></param>
        public wpfMultilineInput(List<string> str) : this()
        {
            var s = "";
            for (var i = 0; i < str.Count; i++)
            {
                // Every item gets a trailing line break, so ["a","b"] becomes "a\r\nb\r\n".
                s += string.Format("{0}\r\n", str[i]);
            }

            textbox.Text = s;
        }

        #endregion

        #region publicly accessible subroutines

        /// <summary>
        ///     Sets or returns the EnteredText variable as an array seperated out by lines
        /// </summary>
        public string[] EnteredText
        {
            get { return enteredText; }
            set { enteredText = value; }
        }

        #endregion

        #region IO Stuff

        /// <summary>
        ///     Closes the window stores whatever we have in the textbox and returns a true value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Splitting on "\r\n" yields one element per line; a trailing line break adds a final
            // empty string, and an empty textbox gives one empty string. Setting DialogResult
            // closes the dialog when it was opened with ShowDialog.
            enteredText = Regex.Split(textbox.Text, "\r\n");
        }


        /// <summary>
        ///     Closes the window and returns a false (cancel) value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        #endregion
    }
}
