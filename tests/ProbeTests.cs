/*
 * Runs the probe window against a script that serves a serial port at a fixed path. The test opens
 * the port itself and places it in the form. Every line the script writes to standard error is
 * collected, so a test can check what reached the port. Each test starts its own script process
 * and window and ends both in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Tester;
using Xunit;

/// <summary>
/// The probe window on the probe stand-in (stubs/probe.sh), behind the pass-key check: the port
/// is opened on the stand-in as the ON button opens it once the key is there.
/// </summary>
public class ProbeTests : Ui.ClosesWindows
{
    const string port = "/dev/ttyUSB9";
    readonly Process standIn;
    /// <summary>
    /// Filled from the process's error-reading thread, so every access locks on it.
    /// </summary>
    readonly List<string> received = new List<string>();
    readonly FormCheckProbe probe;
    readonly Serial_port serial;

    public ProbeTests()
    {
        string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/probe.sh");
        // Standard error is redirected so it can be read line by line as events.
        standIn = Process.Start(new ProcessStartInfo("bash", script + " " + port) { UseShellExecute = false, RedirectStandardError = true });
        standIn.ErrorDataReceived += (s, e) => { lock (received) received.Add(e.Data); };
        standIn.BeginErrorReadLine();
        // The port path appears only once the script has set it up; this waits up to 50 × 100 ms =
        // 5 s.
        for (int wait = 0; wait < 50 && !File.Exists(port); wait++)
            Thread.Sleep(100);
        probe = new FormCheckProbe();
        probe.Show();
        // Opened at 19200 bps before being placed in the form's serialPort field.
        serial = new Serial_port(19200);
        serial.PortName = port;
        serial.open();
        Ui.Set(probe, "serialPort", serial);
    }

    public override void Dispose()
    {
        serial.Close();
        // On SIGTERM socat removes the port's link.
        Process.Start("kill", standIn.Id.ToString()).WaitForExit();
        // Waiting lets the link removal finish before the next test starts a new process on the
        // same path.
        standIn.WaitForExit();
        base.Dispose();
    }

    [Fact]
    public void ListsTheStandInsPortAndGetsItsRevision()
    {
        Assert.Contains(port, Ui.Get<ListBox>(probe, "lPorts").Items.Cast<string>());
        Ui.Click(probe, "bRevision_Click");
        Assert.Equal("Insulator Probe stand-in   Firmware 1.0  2026/12  ", Ui.Get<Label>(probe, "lRev").Text);
        Assert.Equal(Color.LightGreen, Ui.Get<Button>(probe, "bRevision").BackColor);
        Assert.False(Ui.Get<Label>(probe, "lOn").Visible);
        // Asking for the revision records the port name in Persist.
        Assert.Equal(port, Persist.serialPortName);
    }

    [Fact]
    public void BeepsAndSwitchesTheBaudRateBothWays()
    {
        Ui.Click(probe, "bBeep_Click");
        Assert.Equal(Color.LightGreen, Ui.Get<Button>(probe, "bBeep").BackColor);
        var status = Ui.Get<ToolStripStatusLabel>(probe, "toolStripStatusLabel1");
        // Setting Persist.serialBaudRate first makes the toggle start from 19200, whatever an
        // earlier test left.
        Persist.serialBaudRate = 19200;
        Ui.Click(probe, "bBaudRate_Click");
        Assert.Equal(new[] { 9600, 9600 }, new[] { serial.BaudRate, Persist.serialBaudRate });
        Assert.Equal("9600 bps, 8 bits, 1 stop, no parity", status.Text);
        Ui.Click(probe, "bBaudRate_Click");
        Assert.Equal(new[] { 19200, 19200 }, new[] { serial.BaudRate, Persist.serialBaudRate });
        Assert.Equal("19200 bps, 8 bits, 1 stop, no parity", status.Text);
    }

    [Fact]
    public void AnUnechoedCommandTurnsRedAndCloseSendsXAndClosesThePort()
    {
        var button = new Button();
        // txCheckEcho returns true here while the button turns red, as no echo of Q comes back.
        Assert.True(serial.txCheckEcho(button, (byte)'Q', 3));
        Assert.Equal(Color.Red, button.BackColor);

        Ui.Click(probe, "bExit_Click");
        Assert.False(serial.IsOpen);
        Assert.False(probe.Visible);
        // Waits up to 3 s for the script to report the x that closing sends.
        for (int wait = 0; wait < 30 && !received.Contains("x"); wait++)
            Thread.Sleep(100);
        lock (received)
            Assert.Equal(new[] { "Q", "x" }, received);
    }
}
