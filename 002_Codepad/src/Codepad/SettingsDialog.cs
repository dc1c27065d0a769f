using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Edits the controller's connection settings; they are written back only with OK.
	/// </summary>
	public class SettingsDialog : Form
	{
		readonly Connections.Controller Controller;
		readonly ComboBox DeviceBox = new ComboBox();
		readonly RadioButton UsbButton = new RadioButton { Text = "USB / serial", AutoSize = true };
		readonly RadioButton EthernetButton = new RadioButton { Text = "Ethernet", AutoSize = true };
		readonly ComboBox InterfaceBox = new ComboBox();
		readonly ComboBox BaudrateBox = new ComboBox();
		readonly ComboBox FormatBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		readonly TextBox AddressBox = new TextBox();
		readonly NumericUpDown PortBox = new NumericUpDown { Minimum = 1, Maximum = 65535 };
		readonly NumericUpDown TimeoutBox = new NumericUpDown { Minimum = 100, Maximum = 60000, Increment = 100 };

		public SettingsDialog(Connections.Controller controller)
		{
			Controller = controller;
			Text = "Controller Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(320, 310);

			DeviceBox.Items.AddRange(new object[] { "AL100" });
			for (int n = 1; n <= 15; n++)
				InterfaceBox.Items.Add("USB" + n);
			BaudrateBox.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
			FormatBox.Items.AddRange(new object[] { "8N1", "8E1", "8O1", "7E2", "7O2" });

			AddRow("Controller:", DeviceBox, 12);
			UsbButton.Location = new Point(12, 44);
			EthernetButton.Location = new Point(142, 44);
			Controls.Add(UsbButton);
			Controls.Add(EthernetButton);
			AddRow("Interface:", InterfaceBox, 74);
			AddRow("Baudrate:", BaudrateBox, 104);
			AddRow("Data format:", FormatBox, 134);
			AddRow("IP address:", AddressBox, 174);
			AddRow("IP port:", PortBox, 204);
			AddRow("Timeout (ms):", TimeoutBox, 234);

			DeviceBox.Text = controller.DeviceName;
			UsbButton.Checked = !controller.Ethernet;
			EthernetButton.Checked = controller.Ethernet;
			InterfaceBox.Text = controller.Interface;
			BaudrateBox.Text = controller.Baudrate.ToString();
			FormatBox.SelectedItem = controller.DataFormat;
			AddressBox.Text = controller.Address;
			PortBox.Value = Math.Max(PortBox.Minimum, Math.Min(PortBox.Maximum, controller.Port));
			TimeoutBox.Value = Math.Max(TimeoutBox.Minimum, Math.Min(TimeoutBox.Maximum, controller.Timeout));

			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23), Location = new Point(152, 275) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23), Location = new Point(233, 275) };
			ok.Click += OnOkClick;
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		void AddRow(string text, Control control, int top)
		{
			Controls.Add(new Label { Text = text, Location = new Point(12, top + 3), AutoSize = true });
			control.Location = new Point(142, top);
			control.Width = 166;
			Controls.Add(control);
		}

		void OnOkClick(object sender, EventArgs e)
		{
			Controller.DeviceName = DeviceBox.Text;
			Controller.Ethernet = EthernetButton.Checked;
			Controller.Interface = InterfaceBox.Text;
			if (int.TryParse(BaudrateBox.Text, out int baudrate))
				Controller.Baudrate = baudrate;
			if (FormatBox.SelectedItem != null)
				Controller.DataFormat = (string)FormatBox.SelectedItem;
			Controller.Address = AddressBox.Text;
			Controller.Port = (int)PortBox.Value;
			Controller.Timeout = (int)TimeoutBox.Value;
			Controller.SaveToRegistry("TargetConnect");
		}
	}
}
