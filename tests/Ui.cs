using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ToBlog.Tests
{
    /// <summary>
    /// Runs every test body on one STA thread, as WinForms expects, and lets a test answer the
    /// modal dialogs the program opens.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Exception dialogError;

        static Ui()
        {
            var t = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    dialogError = null;
                    try { body(); }
                    catch (Exception e) { error = e; }
                    finally { error = dialogError ?? error; done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("UI work did not finish");
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Calls answer with the next modal form that opens (a dialog or message box; the newest
        /// when one opens over another), from a
        /// timer on the UI thread, once. The answer closes it; a failed assertion in it closes the
        /// dialog and fails the test.
        /// </summary>
        public static void OnNextDialog(Action<Form> answer)
        {
            var before = Application.OpenForms.Count;
            Form owner = before > 0 ? Application.OpenForms[before - 1] : null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = null;
                foreach (Form f in Application.OpenForms)
                {
                    if (f != owner && f.Modal && f.Visible) top = f;
                }
                if (top == null) return;
                timer.Stop();
                timer.Dispose();
                try { answer(top); }
                catch (Exception ex) { dialogError = ex; top.Close(); }
            };
            timer.Start();
        }

        public static T Get<T>(object o, string name)
        {
            return (T)Field(o.GetType(), name).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            Field(o.GetType(), name).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            var m = o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            try { return m.Invoke(m.IsStatic ? null : o, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }
    }
}
