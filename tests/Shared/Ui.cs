// Test helper shared by the forms' tests: answers the modal windows a form opens, reads and
// drives the forms' private controls, and sets a part's cached licence state behind its gate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

static class Ui
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>Runs action; every modal window it opens is handed to answer, message boxes
    /// as their text. Returns the texts of the message boxes shown.</summary>
    public static List<string> Answer(Action action, Func<Form, string, DialogResult> answer)
    {
        var messages = new List<string>();
        var seen = new HashSet<Form>();
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Modal || !form.Visible || seen.Contains(form)) continue;
                seen.Add(form);
                string text = form.GetType().Name == "MessageBoxForm" ? (string)Get(form, "msgbox_text") : null;
                if (text != null) messages.Add(text);
                DialogResult result = answer(form, text);
                if (result != DialogResult.None) form.DialogResult = result;
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Stop(); timer.Dispose(); }
        return messages;
    }

    public static List<string> Answer(Action action, DialogResult answer)
    {
        return Answer(action, (f, text) => answer);
    }

    public static object Get(object target, string name)
    {
        Type type = target as Type ?? target.GetType();
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, All);
            if (field != null) return field.GetValue(target is Type ? null : target);
            PropertyInfo prop = type.GetProperty(name, All);
            if (prop != null) return prop.GetValue(target is Type ? null : target);
        }
        throw new MissingMemberException(name);
    }

    public static void Set(object target, string name, object value)
    {
        Type type = target as Type ?? target.GetType();
        type.GetField(name, All).SetValue(target is Type ? null : target, value);
    }

    public static object Call(object target, string name, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        return type.GetMethod(name, All).Invoke(target is Type ? null : target, args);
    }

    public static Control Control(Control form, string name)
    {
        return (Control)Get(form, name);
    }

    public static string Text(Form form, string name)
    {
        return Control(form, name).Text;
    }

    public static void Click(Form form, string name)
    {
        ((Button)Control(form, name)).PerformClick();
    }

    /// <summary>Sets the part's cached BrivoLix._State, as the tests do to begin behind the
    /// licence gate.</summary>
    public static void SetLicenceState(Assembly part, string brivoLix, string state)
    {
        Type type = part.GetType(brivoLix);
        Set(type, "_State", Enum.Parse(type.GetNestedType("LicenseState"), state));
    }

    /// <summary>Pumps the message loop until done() or the seconds run out; returns done().</summary>
    public static bool WaitFor(Func<bool> done, int seconds = 30)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end) Pump(50);
        return done();
    }

    public static void Pump(int milliseconds)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
    }
}
