/*
 * A Windows Forms dialog that lets the user pick a serial port, open it and exchange single
 * command bytes with a probe through Serial_port. The constructor fills the port list and
 * reselects the port name saved in Persist. The on/off button first requires the key check in
 * FormKey2, then opens the port with up to three attempts, and only then enables the command
 * buttons. Changing the selected port closes an open port, so it must be switched on again. The
 * revision and beep buttons save the port name to Persist only after txCheckEcho returns false.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Tester
{
    public class FormCheckProbe : Form
    {
        /// <summary>
        /// Stays null until the first on/off click. It is set back to null after a failed open so
        /// that the next attempt builds a new Serial_port.
        /// </summary>
        Serial_port serialPort = null;
        string[] ports;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lSelect;
        private System.Windows.Forms.ListBox lPorts;
        private System.Windows.Forms.Button bRevision;
        private System.Windows.Forms.Label lRev;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.FolderBrowserDialog folderDialog;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button bOnOff;
        private System.Windows.Forms.Button bBeep;
        private System.Windows.Forms.Label lOn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button bBaudRate;

        public FormCheckProbe()
        {

            InitializeComponent();

            // Get a list of serial port names.
            ports = SerialPort.GetPortNames();

            lPorts.Items.AddRange(ports);
            // With no ports, the on/off button is disabled and serialPort stays null, so none of
            // the command buttons can ever be enabled.
            if (ports.Length == 0) // No com port exists
            {
                MessageBox.Show("No serial port available");
                serialPort = null;
                bOnOff.Enabled = false;
                Cursor = Cursors.Default;
                return;
            }
            // Falls back to the last listed port when the saved name is absent. Setting
            // SelectedIndex raises lPorts_SelectedIndexChanged, but serialPort is still null at
            // this point, so nothing is closed.
            if (lPorts.Items.IndexOf(Persist.serialPortName) < 0)
            {
                lPorts.SelectedIndex = lPorts.Items.Count - 1;
            }
            else
            {
                lPorts.SelectedIndex = lPorts.Items.IndexOf(Persist.serialPortName);
            }
        }

        private void lPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Closing here means the port name is never changed while the port is open. The user
            // must press on/off again to reopen it.
            if (serialPort != null)
            {
                if (serialPort.IsOpen) // If the port a port was already open 
                {
                    serialPort.close();
                    bOnOff.BackColor = Color.Red;
                    bOnOff.Text = "OFF";
                    bRevision.Enabled = bBeep.Enabled = false;
                }
            }
        }

        private void bOnOff_Click(object sender, EventArgs e)
        {
			FormKey2 c2 = new FormKey2();
			// The dialog is shown only when the key is missing, and the key is checked again
			// afterwards. The handler returns before touching the port if the key is still absent.
			if (!c2.chkKey2()) // Is the pass key2 there?  Look in the registry
			{
				c2.ShowDialog();
				if (!c2.chkKey2()) // Is the key2 there now?
				{
					c2.Dispose();
					c2 = null;
					return;   // No
				}
			}
			c2.Dispose();
			c2 = null;

			if (serialPort == null)
			{
				// A baud rate of 0 is treated as unset and defaults to 19200.
				if (Persist.serialBaudRate == 0)
					Persist.serialBaudRate = 19200;
				serialPort = new Serial_port(Persist.serialBaudRate);
			}
            if (serialPort.IsOpen) // If the port a port was already open 
            {
                serialPort.close();
                toolStripStatusLabel1.Text = "Serial Port closed";
                bOnOff.BackColor = Color.Red;
                bOnOff.Text = "OFF";
                bRevision.Enabled = bBeep.Enabled = bBaudRate.Enabled = false;
            }
            else   // maybe just started up
            {
                bOnOff.Text = "Wait";
                // Up to three attempts. Both catch blocks null serialPort, so the check inside the
                // try recreates it on the next pass.
                for (int iRetry = 0; iRetry < 3; iRetry++)
                {
                    try
                    {
						if (serialPort == null)
						{
							serialPort = new Serial_port(Persist.serialBaudRate);
						}
                        // Without a selected port the handler returns at once.
                        if (lPorts.SelectedItem == null)
                            return;
                        serialPort.PortName = (string)lPorts.SelectedItem;
                        Cursor = Cursors.WaitCursor;
                        bOnOff.BackColor = Color.Yellow;
                        // Forces a repaint so the yellow colour is visible while open blocks.
                        Update();
                        serialPort.open();
                        Cursor = Cursors.Default;
                        bOnOff.BackColor = Color.LightGreen;
                        bOnOff.Text = "ON";
                        // Any rate other than 19200 is labelled as 9600.
                        if(Persist.serialBaudRate == 19200)
							toolStripStatusLabel1.Text = "19200 bps, 8 bits, 1 stop, no parity";
						else
							toolStripStatusLabel1.Text = "9600 bps, 8 bits, 1 stop, no parity";
                        bRevision.Enabled = bBeep.Enabled = bBaudRate.Enabled = true;
						return;
                    }
                    catch (System.IO.IOException)
                    {
                        // After the first failure iRetry is 0, so the text reads "Retry 2 of 3".
                        bOnOff.Text = "Retry " + (iRetry + 2).ToString() + " of 3";
                        bOnOff.Refresh();
                        Refresh();
                        serialPort = null;
                        Cursor = Cursors.Default;
                        bRevision.Enabled = bBeep.Enabled = false;
                        bOnOff.BackColor = Color.Red;
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageBox.Show("Access is denied to the selected port!");
                        serialPort = null;
                        Cursor = Cursors.Default;
                        bRevision.Enabled = bBeep.Enabled = false;
                        bOnOff.BackColor = Color.Red;
                        bOnOff.Text = "OFF";
                        continue;
                    }
                }
                // Reached only when all three attempts threw.
                bOnOff.Text = "OFF";
            }
            return;
         }

        private void bRevision_Click(object sender, EventArgs e)
        {
            bRevision.BackColor = Color.White;
            Refresh();

            // A true result shows the wake-up hint in red and skips the read.
            if (serialPort.txCheckEcho(bRevision, (byte)'V', 20))
            {
	            lOn.Visible = true;
				lOn.ForeColor = Color.Red;
				lOn.Enabled = true;

            	return;
            }
			// Receive the block of 50 ASCII characters
			lOn.Visible = false;
            bRevision.BackColor = Color.White;
            // Clears stale input so that only the reply lands in memBlock.
            serialPort.DiscardInBuffer();
            var memBlock = new byte[100];
            int count = readProbeVersion(memBlock);
            // A count of 0 leaves the label empty.
            string rxString = System.Text.Encoding.ASCII.GetString(memBlock, 0, count);
            lRev.Text = rxString;
            lRev.Visible = true;
            bRevision.BackColor = Color.LightGreen;
            Persist.serialPortName = serialPort.PortName;
        }

        // Three attemps to read a complete probe version block. 
        // Has to read 50 chars.
        int readProbeVersion(byte[] block)
        {
            // Each successful read adds the count returned by readBytes and resets retry. After
            // the first read, two timeouts in a row end the loop and return what has been
            // gathered.
            int reads = 0;
            for (int retry = 0; retry < 3; retry++)
            {
                // With the 100-byte buffer, once reads exceeds 50 the next pass finds reads + 50
                // above 100. Input is then discarded and 0 is returned.
                if (reads + 50 > block.Length)
                {
                    serialPort.DiscardInBuffer();
                    return 0;
                }
                try
                {
                    reads += serialPort.readBytes(block, reads, 50);
                    retry = 0;
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch
                {
                    serialPort.DiscardInBuffer();
                    return 0;              // Failed. Restart the state machine
                }
            }
            return reads;

        }

        private void bExit_Click(object sender, EventArgs e)
        {
            // Sends 'x' to the probe before closing, but only when a port is open.
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.writeByte((byte)'x');
                serialPort.close();
            }
            Close();
        }

        private void bBeep_Click(object sender, EventArgs e)
        {
            bBeep.BackColor = Color.White;
            Refresh();
            // Same pattern as the revision button, but no reply is read afterwards.
            if (serialPort.txCheckEcho(bBeep, (byte)'a', 20))
            {
	            lOn.Visible = true;
				lOn.ForeColor = Color.Red;
				lOn.Enabled = true;
           	return;
            }
				lOn.Visible = false;
            Persist.serialPortName = serialPort.PortName;
        }
        private void bBaudRate_Click(object sender, EventArgs e)
        {
			// Toggles between the two rates. Any value other than 19200, including 0, switches to
			// 19200. The new rate is applied to the open port and saved in Persist.
			if (Persist.serialBaudRate == 19200)
			{
				serialPort.BaudRate = 9600;
				Persist.serialBaudRate = 9600;
				toolStripStatusLabel1.Text = "9600 bps, 8 bits, 1 stop, no parity";
			}
			else
			{
				Persist.serialBaudRate = 19200;
				serialPort.BaudRate = 19200;
				toolStripStatusLabel1.Text = "19200 bps, 8 bits, 1 stop, no parity";
			}

		}

        /// <summary>
        /// Disposes only the designer components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)	
			{
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer layout. The revision, beep and baud rate buttons start disabled. The lPorts
        /// event handler is wired here, so it is in place before the constructor sets the
        /// selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.lSelect = new System.Windows.Forms.Label();
            this.lPorts = new System.Windows.Forms.ListBox();
            this.bRevision = new System.Windows.Forms.Button();
            this.lRev = new System.Windows.Forms.Label();
            this.bExit = new System.Windows.Forms.Button();
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.bOnOff = new System.Windows.Forms.Button();
            this.bBeep = new System.Windows.Forms.Button();
            this.lOn = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.bBaudRate = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lSelect
            // 
            this.lSelect.AutoSize = true;
            this.lSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lSelect.Location = new System.Drawing.Point(21, 9);
            this.lSelect.Name = "lSelect";
            this.lSelect.Size = new System.Drawing.Size(102, 17);
            this.lSelect.TabIndex = 2;
            this.lSelect.Text = "Select a Port";
            // 
            // lPorts
            // 
            this.lPorts.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lPorts.FormattingEnabled = true;
            this.lPorts.ItemHeight = 20;
            this.lPorts.Location = new System.Drawing.Point(18, 29);
            this.lPorts.Name = "lPorts";
            this.lPorts.Size = new System.Drawing.Size(116, 124);
            this.lPorts.TabIndex = 3;
            this.lPorts.SelectedIndexChanged += new System.EventHandler(this.lPorts_SelectedIndexChanged);
            // 
            // bRevision
            // 
            this.bRevision.Enabled = false;
            this.bRevision.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bRevision.Location = new System.Drawing.Point(18, 174);
            this.bRevision.Name = "bRevision";
            this.bRevision.Size = new System.Drawing.Size(116, 69);
            this.bRevision.TabIndex = 10;
            this.bRevision.Text = "Get Revision of Probe";
            this.bRevision.UseVisualStyleBackColor = true;
            this.bRevision.Click += new System.EventHandler(this.bRevision_Click);
            // 
            // lRev
            // 
            this.lRev.AutoSize = true;
            this.lRev.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lRev.ForeColor = System.Drawing.Color.Green;
            this.lRev.Location = new System.Drawing.Point(144, 211);
            this.lRev.Name = "lRev";
            this.lRev.Size = new System.Drawing.Size(24, 20);
            this.lRev.TabIndex = 11;
            this.lRev.Text = "...";
            this.lRev.Visible = false;
            // 
            // bExit
            // 
            this.bExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bExit.Location = new System.Drawing.Point(270, 278);
            this.bExit.Name = "bExit";
            this.bExit.Size = new System.Drawing.Size(77, 52);
            this.bExit.TabIndex = 14;
            this.bExit.Text = "Close";
            this.bExit.UseVisualStyleBackColor = true;
            this.bExit.Click += new System.EventHandler(this.bExit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 400);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(380, 22);
            this.statusStrip1.TabIndex = 15;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Font = new System.Drawing.Font("Tahoma", 8F);
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(77, 17);
            this.toolStripStatusLabel1.Text = "Not connected";
            // 
            // bOnOff
            // 
            this.bOnOff.BackColor = System.Drawing.Color.Red;
            this.bOnOff.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bOnOff.Location = new System.Drawing.Point(155, 29);
            this.bOnOff.Name = "bOnOff";
            this.bOnOff.Size = new System.Drawing.Size(120, 61);
            this.bOnOff.TabIndex = 20;
            this.bOnOff.Text = "ON-OFF";
            this.bOnOff.UseVisualStyleBackColor = false;
            this.bOnOff.Click += new System.EventHandler(this.bOnOff_Click);
            // 
            // bBeep
            // 
            this.bBeep.Enabled = false;
            this.bBeep.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bBeep.Location = new System.Drawing.Point(18, 267);
            this.bBeep.Name = "bBeep";
            this.bBeep.Size = new System.Drawing.Size(116, 63);
            this.bBeep.TabIndex = 21;
            this.bBeep.Text = "BEEP";
            this.bBeep.UseVisualStyleBackColor = true;
            this.bBeep.Click += new System.EventHandler(this.bBeep_Click);
            // 
            // lOn
            // 
            this.lOn.AutoSize = true;
            this.lOn.Enabled = false;
            this.lOn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lOn.Location = new System.Drawing.Point(145, 174);
            this.lOn.Name = "lOn";
            this.lOn.Size = new System.Drawing.Size(202, 30);
            this.lOn.TabIndex = 22;
            this.lOn.Text = "First, press and release button\r\n on probe to wake it up.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.DarkGreen;
            this.label1.Location = new System.Drawing.Point(30, 343);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(336, 45);
            this.label1.TabIndex = 23;
            this.label1.Text = "- Recharge the batteries the night before the Testing Session\r\n- Switch OFF the W" +
    "iFi\r\n- Check Date and Time";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.DarkGreen;
            this.label2.Location = new System.Drawing.Point(152, 104);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(148, 30);
            this.label2.TabIndex = 24;
            this.label2.Text = "The Bluetooth Transmitter\r\n must be in DCE mode";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.DarkGreen;
            this.label3.Location = new System.Drawing.Point(281, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 26);
            this.label3.TabIndex = 25;
            this.label3.Text = "Must be Yellow\r\n before Green";
            // 
            // bBaudRate
            // 
            this.bBaudRate.Enabled = false;
            this.bBaudRate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bBaudRate.Location = new System.Drawing.Point(164, 295);
            this.bBaudRate.Name = "bBaudRate";
            this.bBaudRate.Size = new System.Drawing.Size(75, 35);
            this.bBaudRate.TabIndex = 26;
            this.bBaudRate.Text = "Baud rate";
            this.bBaudRate.UseVisualStyleBackColor = true;
            this.bBaudRate.Click += new System.EventHandler(this.bBaudRate_Click);
            // 
            // FormCheckProbe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 422);
            this.ControlBox = false;
            this.Controls.Add(this.bBaudRate);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lOn);
            this.Controls.Add(this.bBeep);
            this.Controls.Add(this.bOnOff);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.bExit);
            this.Controls.Add(this.lRev);
            this.Controls.Add(this.bRevision);
            this.Controls.Add(this.lPorts);
            this.Controls.Add(this.lSelect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MinimumSize = new System.Drawing.Size(185, 268);
            this.Name = "FormCheckProbe";
            this.Text = "Check Bluetooth Serial Port Communication";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
