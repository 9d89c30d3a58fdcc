using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the programs' windows as a user would: reads and calls their private members, and
/// answers in turn each modal window that a call opens.
/// </summary>
public static class Ui
{
    const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static T Get<T>(object owner, string name)
    {
        for (Type type = owner.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, all);
            if (field != null)
                return (T)field.GetValue(owner);
        }
        throw new MissingMemberException(name);
    }

    public static void Set(object owner, string name, object value)
    {
        owner.GetType().GetField(name, all).SetValue(owner, value);
    }

    public static object Call(object owner, string method, params object[] args)
    {
        return owner.GetType().GetMethod(method, all).Invoke(owner, args);
    }

    public static void Click(object owner, string handler)
    {
        Call(owner, handler, owner, EventArgs.Empty);
    }

    /// <summary>
    /// Runs blocking; each modal window it opens goes, in turn, to the next handler. Fails
    /// unless every handler was used.
    /// </summary>
    public static void Answer(Action blocking, params Action<Form>[] handlers)
    {
        var answered = new HashSet<Form>();
        int next = 0;
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (dialog != null && next < handlers.Length)
            {
                answered.Add(dialog);
                handlers[next++](dialog);
            }
        };
        timer.Start();
        try
        {
            blocking();
        }
        finally
        {
            timer.Dispose();
        }
        Assert.Equal(handlers.Length, next);
    }

    /// <summary>Types a file name into an open or save dialog and confirms it.</summary>
    public static Action<Form> File(string path)
    {
        return f =>
        {
            object dialog = Get<object>(f, "owner");
            Get<ComboBox>(dialog, "fileNameComboBox").Text = path;
            Get<Button>(dialog, "openSaveButton").PerformClick();
        };
    }

    /// <summary>Notes a message box's text and closes it.</summary>
    public static Action<Form> Message(List<string> seen)
    {
        return f =>
        {
            seen.Add(Get<string>(f, "msgbox_text"));
            f.Close();
        };
    }

    public static readonly Action<Form> Cancel = f => f.Close();

    /// <summary>A test class whose windows are closed after each test.</summary>
    public class ClosesWindows : IDisposable
    {
        public virtual void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                f.Dispose();
        }
    }

    /// <summary>A new empty folder under the system's temporary folder.</summary>
    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "tester-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
