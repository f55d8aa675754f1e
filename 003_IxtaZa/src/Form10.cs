using System.Collections.Generic;
using System.Windows.Forms;

namespace IxtaZa.BrireNo
{
    /// <summary>
    /// Volume dialog: the natural surface to compare against (BMTN, one of the names given) and
    /// the number of decimals the cell volumes are rounded to (LamTron).
    /// </summary>
    public class Form10 : Form
    {
        public string BMTN => comboBox1.Text;
        public int LamTron => (int)numericUpDown1.Value;

        private Label label1;
        private Label label2;
        private ComboBox comboBox1;
        private NumericUpDown numericUpDown1;
        private Button buttonOK;
        private Button buttonCancel;

        public Form10(List<string> tenBeMatTuNhien)
        {
            label1 = new Label { Text = "Bề mặt tự nhiên:", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            label2 = new Label { Text = "Làm tròn (số lẻ):", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            comboBox1 = new ComboBox { Name = "comboBox1", Location = new System.Drawing.Point(120, 12), Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox1.Items.AddRange(tenBeMatTuNhien.ToArray());
            if (comboBox1.Items.Count > 0) comboBox1.SelectedIndex = 0;
            numericUpDown1 = new NumericUpDown { Name = "numericUpDown1", Location = new System.Drawing.Point(120, 42), Minimum = 0m, Maximum = 6m, Value = 2m };
            buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(60, 80) };
            buttonCancel = new Button { Name = "buttonCancel", Text = "Hủy", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(170, 80) };
            Controls.AddRange(new Control[] { label1, label2, comboBox1, numericUpDown1, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(320, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Tính khối lượng đào đắp";
        }
    }
}
