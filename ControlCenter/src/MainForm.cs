/*
 * A WinForms window that drives the robot through the controller returned by
 * DriveController.Instance(). Each button runs one controller call, then copies the controller's
 * Message into the status label. Lists read from the robot fill the list box, and picking an entry
 * copies it into the command box so it can be edited and sent. When the tilt box is checked, a
 * timer calls DriveByTiltingSensor every 200 ms; unchecking it stops the timer and then the drive.
 * Arrow keys drive the robot unless the command box has focus, and closing the form stops the
 * timer before the controller is closed.
 */
using System;
using System.Windows.Forms;

namespace ControlCenter
{
    /// <summary>
    /// Drives the robot by the arrow keys or by tilting the tablet, and shows the robot's commands,
    /// config and status.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// In milliseconds. With the five-reading mean the tests show, a new tilt fully shows in
        /// the drive after about one second.
        /// </summary>
        const int TILT_READING_INTERVAL = 200;

        private ListBox _items = new ListBox();
        private TextBox _command = new TextBox();
        private CheckBox _tiltDrive = new CheckBox();
        private Label _status = new Label();
        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread and never overlaps a
        /// button handler.
        /// </summary>
        private Timer _tiltTimer = new Timer();

        public MainForm()
        {
            Text = "Control Center";
            Width = 800;
            Height = 500;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            buttons.Controls.Add(CreateButton("Commands", delegate { ShowItems(DriveController.Instance().ExecutableCommands()); }));
            buttons.Controls.Add(CreateButton("Config", delegate { ShowItems(DriveController.Instance().ReadSystemConfig()); }));
            buttons.Controls.Add(CreateButton("Status", delegate { ShowItems(DriveController.Instance().ReadSystemStatus()); }));
            buttons.Controls.Add(CreateButton("Reset", delegate { DriveController.Instance().ResetSystemStatus(); }));
            _command.Width = 300;
            buttons.Controls.Add(_command);
            buttons.Controls.Add(CreateButton("Send", delegate { DriveController.Instance().SendRemoteCommand(_command.Text); }));
            _tiltDrive.Text = "Drive by tilting";
            _tiltDrive.AutoSize = true;
            // Checked once, when the form is built, so a sensor that appears later does not enable
            // the box.
            _tiltDrive.Enabled = DriveController.Instance().TabletEnabled();
            _tiltDrive.CheckedChanged += TiltDriveChanged;
            buttons.Controls.Add(_tiltDrive);

            // A picked item, such as one of the robot's commands, can be edited and sent.
            _items.Dock = DockStyle.Fill;
            // When the selection is cleared, as ShowItems does, SelectedItem is null and the box
            // is left empty.
            _items.SelectedIndexChanged += delegate { _command.Text = _items.SelectedItem as string; };
            _status.Dock = DockStyle.Bottom;
            Controls.Add(_items);
            Controls.Add(buttons);
            Controls.Add(_status);

            _tiltTimer.Interval = TILT_READING_INTERVAL;
            _tiltTimer.Tick += delegate { DriveController.Instance().DriveByTiltingSensor(); ShowMessage(); };
            ShowMessage();
        }

        private Button CreateButton(string text, EventHandler onClick)
        {
            Button button = new Button();
            button.Text = text;
            button.Click += onClick;
            // Handlers run in the order they were added, so the status shows the message left by
            // the action just taken.
            button.Click += delegate { ShowMessage(); };
            return button;
        }

        private void ShowItems(String[] items)
        {
            // Clearing first makes each list replace the previous one instead of adding to it.
            _items.Items.Clear();
            _items.Items.AddRange(items);
        }

        private void ShowMessage()
        {
            _status.Text = DriveController.Instance().Message;
        }

        private void TiltDriveChanged(object sender, EventArgs e)
        {
            if (_tiltDrive.Checked)
            {
                _tiltTimer.Start();
            }
            else
            {
                _tiltTimer.Stop();
                // The timer is stopped first; a tick that came after StopDrive while the tablet is
                // still tilted would start a new drive command.
                DriveController.Instance().StopDrive();
            }
        }

        /// <summary>
        /// The arrow keys drive the robot, unless the command box is being edited.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only bare arrow keys match, because a key pressed with a modifier has extra bits in
            // keyData. Returning true marks the key as handled, so it does not also move the focus
            // between controls.
            if (!_command.Focused && (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down))
            {
                DriveController.Instance().DriveByCursor(keyData);
                ShowMessage();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer is stopped first, so no tick reaches the controller once it is closed.
            _tiltTimer.Stop();
            DriveController.Instance().Close();
            base.OnFormClosed(e);
        }
    }
}
