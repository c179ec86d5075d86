/*
 * Declares part of a Windows Forms form, holding two DateTime fields, a boolean flag, a button and
 * a label.
 */
using SmartCancerWindows.Forms;
using System;
using System.Windows.Forms;
using SmartCancerWindows.Properties;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public partial class EMT3034 : Form
    {
        private DateTime begin, end;
        private bool isTNM;
        private Button button1;
        private Label label1;
    }
}
