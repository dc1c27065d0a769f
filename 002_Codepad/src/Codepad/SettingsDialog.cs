/*
 * Edits the connection settings of a Connections.Controller in a fixed-layout dialog of labelled
 * rows. The constructor copies each controller value into its field, and OnOkClick copies the
 * fields back and saves the controller to the registry section TargetConnect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Edits the controller's connection settings; they are written back only with OK.
	/// </summary>
	public class SettingsDialog : DialogForm
	{
		readonly Connections.Controller Controller;
		readonly ComboBox DeviceBox = new ComboBox();
		readonly RadioButton UsbButton = new RadioButton { Text = "USB / serial", AutoSize = true };
		readonly RadioButton EthernetButton = new RadioButton { Text = "Ethernet", AutoSize = true };
		readonly ComboBox InterfaceBox = new ComboBox();
		readonly ComboBox BaudrateBox = new ComboBox();
		readonly ComboBox FormatBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		readonly TextBox AddressBox = new TextBox();
		/// <summary>
		/// These ranges bound what can be entered; the constructor clamps the controller's port and
		/// timeout into them before showing them.
		/// </summary>
		readonly NumericUpDown PortBox = new NumericUpDown { Minimum = 1, Maximum = 65535 };
		readonly NumericUpDown TimeoutBox = new NumericUpDown { Minimum = 100, Maximum = 60000, Increment = 100 };

		public SettingsDialog(Connections.Controller controller)
		{
			Controller = controller;
			Text = "Controller Settings";
			ClientSize = new Size(320, 310);

			DeviceBox.Items.AddRange(new object[] { "AL100" });
			// Offers USB1..USB15; the box keeps the editable default style, so another interface
			// name can be typed.
			for (int n = 1; n <= 15; n++)
				InterfaceBox.Items.Add("USB" + n);
			BaudrateBox.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
			FormatBox.Items.AddRange(new object[] { "8N1", "8E1", "8O1", "7E2", "7O2" });

			AddRow("Controller:", DeviceBox, 12, 166);
			UsbButton.Location = new Point(12, 44);
			EthernetButton.Location = new Point(142, 44);
			Controls.Add(UsbButton);
			Controls.Add(EthernetButton);
			AddRow("Interface:", InterfaceBox, 74, 166);
			AddRow("Baudrate:", BaudrateBox, 104, 166);
			AddRow("Data format:", FormatBox, 134, 166);
			AddRow("IP address:", AddressBox, 174, 166);
			AddRow("IP port:", PortBox, 204, 166);
			AddRow("Timeout (ms):", TimeoutBox, 234, 166);

			DeviceBox.Text = controller.DeviceName;
			UsbButton.Checked = !controller.Ethernet;
			EthernetButton.Checked = controller.Ethernet;
			InterfaceBox.Text = controller.Interface;
			BaudrateBox.Text = controller.Baudrate.ToString();
			// SelectedItem only takes a format that is in the list; any other stored format leaves
			// nothing selected, and OK then keeps the controller's old format.
			FormatBox.SelectedItem = controller.DataFormat;
			AddressBox.Text = controller.Address;
			// NumericUpDown rejects a Value outside Minimum..Maximum, so e.g. a stored port 0
			// shows as 1 and a timeout of 50 as 100; OK then writes the clamped value back.
			PortBox.Value = Math.Max(PortBox.Minimum, Math.Min(PortBox.Maximum, controller.Port));
			TimeoutBox.Value = Math.Max(TimeoutBox.Minimum, Math.Min(TimeoutBox.Maximum, controller.Timeout));

			AddButtons(new Point(152, 275), new Size(75, 23));
			OKBtn.Click += OnOkClick;
		}

		void OnOkClick(object sender, EventArgs e)
		{
			Controller.DeviceName = DeviceBox.Text;
			Controller.Ethernet = EthernetButton.Checked;
			Controller.Interface = InterfaceBox.Text;
			// A typed rate that isn't a whole number, e.g. "fast", leaves the controller's baud
			// rate unchanged.
			if (int.TryParse(BaudrateBox.Text, out int baudrate))
				Controller.Baudrate = baudrate;
			if (FormatBox.SelectedItem != null)
				Controller.DataFormat = (string)FormatBox.SelectedItem;
			Controller.Address = AddressBox.Text;
			Controller.Port = (int)PortBox.Value;
			Controller.Timeout = (int)TimeoutBox.Value;
			// Saved at once under TargetConnect, the section the download utility also loads at
			// start.
			Controller.SaveToRegistry("TargetConnect");
		}
	}
}
