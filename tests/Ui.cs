using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>Answers the message boxes that come up while an action runs and records them.</summary>
  internal sealed class MessageBoxes
  {
    public readonly List<string> Captions = new List<string>();
    public readonly List<string> Texts = new List<string>();

    /// <summary>
    /// Runs the action on a thread of its own, whose message loop no earlier Application.Exit has
    /// ended; each message box gets the next answer, OK when none is left.
    /// </summary>
    public static MessageBoxes Answer(Action action, params DialogResult[] answers)
    {
      var seen = new MessageBoxes();
      Exception error = null;
      var thread = new Thread(() =>
      {
        try { seen.Run(action, new Queue<DialogResult>(answers)); }
        catch (Exception e) { error = e; }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      thread.Join();
      if (error != null)
        ExceptionDispatchInfo.Capture(error).Throw();
      return seen;
    }

    private void Run(Action action, Queue<DialogResult> queue)
    {
      var timer = new System.Windows.Forms.Timer { Interval = 50 };
      timer.Tick += delegate
      {
        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
        if (box == null)
          return;
        Captions.Add(box.Text);
        Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
        box.DialogResult = queue.Count > 0 ? queue.Dequeue() : DialogResult.OK;
        box.Close();
      };
      timer.Start();
      try { action(); }
      finally { timer.Dispose(); }
    }
  }

  /// <summary>Registry values that a test sets, put back as they were when it is disposed.</summary>
  internal sealed class RegistryScope : IDisposable
  {
    private readonly List<Action> m_restore = new List<Action>();

    public void Set(RegistryKey root, string subkey, string name, string value)
    {
      using (RegistryKey key = root.CreateSubKey(subkey))
      {
        object old = key.GetValue(name);
        m_restore.Add(() =>
        {
          using (RegistryKey k = root.CreateSubKey(subkey))
            if (old == null) k.DeleteValue(name, false); else k.SetValue(name, old);
        });
        key.SetValue(name, value);
      }
    }

    public void Dispose()
    {
      m_restore.Reverse();
      m_restore.ForEach(a => a());
    }
  }

  internal static class Reflect
  {
    public static T Get<T>(object target, string field)
    {
      return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
      target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
  }
}
