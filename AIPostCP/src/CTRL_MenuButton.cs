/*
 * One entry of the control panel's menu: shows MenuText, shows whether it is Selected by its
 * colour, raises SelectedChanged when Selected changes, and becomes Selected when clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AIPostCP
{
	public class CTRL_MenuButton : UserControl
	{
		private bool _Selected;

		public event EventHandler? SelectedChanged;

		public CTRL_MenuButton()
		{
			InitializeComponent();
		}

		public string MenuText
		{
			get { return labelText!.Text; }
			set { labelText!.Text = value; }
		}

		public bool Selected
		{
			get { return _Selected; }
			set
			{
				if(_Selected == value)
				{
					return;
				}
				_Selected = value;
				BackColor = value ? Color.White : SystemColors.Control;
				SelectedChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void labelText_Click(object? sender, EventArgs e)
		{
			Selected = true;
		}

		private void InitializeComponent()
		{
			labelText = new Label();
			SuspendLayout();
			// 
			// labelText
			// 
			labelText.Dock = DockStyle.Fill;
			labelText.Font = new Font("メイリオ", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			labelText.Name = "labelText";
			labelText.Padding = new Padding(14, 0, 0, 0);
			labelText.TextAlign = ContentAlignment.MiddleLeft;
			labelText.Click += labelText_Click;
			// 
			// CTRL_MenuButton
			// 
			Controls.Add(labelText);
			Name = "CTRL_MenuButton";
			Size = new Size(150, 40);
			ResumeLayout(false);
		}

		private Label? labelText;
	}
}
