/*
 * A dialog for editing an indicator's numeric parameters. SetParms builds one NumericUpDown and
 * one range label per parameter definition inside the scrolling panel, shows the form modally, and
 * on OK copies the edited values back into the caller's list. GetParms reads the boxes back in the
 * order they were added. The default button resets each box from the default value kept in its
 * Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRITEZA.RENRILIN.Controls;
using BRITEZA.CoreManagement;

namespace BRITEZA.RENRILIN.AddIns
{
    public partial class IDXParmsSetting : FrmDialogBase
    {
        public IDXParmsSetting()
        {
            InitializeComponent();
        }

        public bool SetParms(IndexInfo info, ref List<float> parms)
        {
            lblName.Text = info.Name;

            pnl.Controls.Clear();
            // Inputs are built only when the indicator has no parameter description. Otherwise the
            // panel stays empty, the dialog still opens, and SetParms returns false.
            if (string.IsNullOrEmpty(info.ParasDescription))
            {
                int i = 0;
                int topPos = 0;
                foreach (Paras_Def def in info.ParasList)
                {
                    NumericUpDown updown = new NumericUpDown();
                    // Rows stack downward. The first box sits at top 5, and a box h pixels tall
                    // puts the next one at 5 + h + 5.
                    updown.Top = topPos + 5;
                    updown.Maximum = (decimal)def.MaxValue;
                    updown.Minimum = (decimal)def.MinValue;
                    // parms is read by position, so its i-th entry must match the i-th definition
                    // in ParasList.
                    updown.Value = (decimal)parms[i];
                    // The default is kept here so btnDefault_Click can restore it.
                    updown.Tag = def.DefaultValue;
                    pnl.Controls.Add(updown);

                    Label lbl = new Label();
                    lbl.Top = updown.Top + 5;
                    lbl.Left = updown.Right + 5;
                    lbl.Width =  Width - lbl.Left -5;
                    lbl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                    lbl.Text = string.Format("{0,-8:G}参数范围({1}-{2})", def.ParasName, def.MinValue, def.MaxValue);
                    pnl.Controls.Add(lbl);

                    topPos = updown.Bottom;

                    i++;
                }
            }

            if (ShowDialog() == DialogResult.OK && pnl.Controls.Count > 0)
            {
                // The caller's list is refilled in place only on OK with inputs built; Cancel, or
                // a described indicator without inputs, leaves it untouched.
                parms.Clear();
                parms.AddRange(GetParms());
                return true;
            }
            else
                return false;
        }

        private IList<float> GetParms()
        {
            List<float> parms = new List<float>();
            // Labels are skipped, and values come back in insertion order, which matches ParasList
            // order.
            foreach (Control ctrl in pnl.Controls)
            {
                if (ctrl is NumericUpDown)
                {
                    parms.Add((float)(ctrl as NumericUpDown).Value);
                }
            }
            return parms;
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnDefault_Click(object sender, EventArgs e)
        {
            foreach (Control ctrl in pnl.Controls)
            {
                if (ctrl is NumericUpDown)
                {
                    (ctrl as NumericUpDown).Value =Convert.ToDecimal( ctrl.Tag);
                }
            }
        }
    }
}
