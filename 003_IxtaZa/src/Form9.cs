using System.Windows.Forms;

namespace IxtaZa.BrireNo
{
    /// <summary>
    /// Grid dialog: cell spacing X/Y and rotation angle (degrees) for the square grid.
    /// </summary>
    public class Form9 : Form
    {
        /// <summary>
        /// Values come straight from the spin boxes, so the X and Y spacing are never below 0.01 or
        /// above 100000. Read them after ShowDialog returns OK.
        /// </summary>
        public double KC_X => (double)numericUpDown1.Value;
        public double KC_Y => (double)numericUpDown2.Value;
        public double Goc_Xoay => (double)numericUpDown3.Value;

        private Label label1;
        private Label label2;
        private Label label3;
        private NumericUpDown numericUpDown1;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private Button buttonOK;
        private Button buttonCancel;

        public Form9()
        {
            label1 = new Label { Text = "Khoảng cách X:", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            label2 = new Label { Text = "Khoảng cách Y:", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            label3 = new Label { Text = "Góc xoay (độ):", Location = new System.Drawing.Point(12, 75), AutoSize = true };
            numericUpDown1 = new NumericUpDown { Name = "numericUpDown1", Location = new System.Drawing.Point(110, 12), DecimalPlaces = 2, Minimum = 0.01m, Maximum = 100000m, Value = 10m };
            numericUpDown2 = new NumericUpDown { Name = "numericUpDown2", Location = new System.Drawing.Point(110, 42), DecimalPlaces = 2, Minimum = 0.01m, Maximum = 100000m, Value = 10m };
            // The rotation allows one full turn either way, in degrees with four decimal places.
            numericUpDown3 = new NumericUpDown { Name = "numericUpDown3", Location = new System.Drawing.Point(110, 72), DecimalPlaces = 4, Minimum = -360m, Maximum = 360m, Value = 0m };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(30, 110) };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Hủy", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(130, 110) };
            Controls.AddRange(new Control[] { label1, label2, label3, numericUpDown1, numericUpDown2, numericUpDown3, buttonOK, buttonCancel });
            // Enter and Esc close the dialog through the buttons' DialogResult, so callers only
            // need to check what ShowDialog returns.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(250, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Lưới ô vuông";
        }
    }
}
