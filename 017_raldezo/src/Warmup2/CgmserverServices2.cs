using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using valvivex.lib;
using valvivex.lib.cgmserver;
using WinForms = System.Windows.Forms;

namespace raldezo.Warmup2
{
    /// <summary>
    /// Čekání na služby serveru ("warmup 2"): na pozadí se server ptá na stav služeb
    /// (ServicesStartupInfoCgmserverRetriever, servercore/warmup/waitservicesstatus), dokud nějaká služba neběží;
    /// WaitServicesStatus do té doby ukazuje ServerStartupWaitForm2.
    /// </summary>
    internal class CgmserverServices2 : ICgmserverServices, IProgressModel
    {
        private const int POLL_PERIOD_MILISECONDS = 1000;
        private const int FIRST_ANSWER_MILISECONDS = 5000;

        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(CgmserverServices2).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(CgmserverServices2), "1");

        private readonly CancellationToken token;
        private readonly ICgmserverInvokerCore3 core;
        private readonly object sync = new object();
        private Task<WarmupResult> warmupTask;
        private volatile IStartupMessage message;

        public CgmserverServices2(CancellationToken token, ICgmserverInvokerCore3 core)
        {
            this.token = token;
            this.core = core;
        }

        public object ComMsmHandle { private get; set; }

        public IStartupMessage Message => message;

        public void Run()
        {
            lock (sync)
            {
                // a finished warmup asks again: the services may have been restarted since
                if (warmupTask == null || warmupTask.IsCompleted)
                {
                    warmupTask = Task.Factory.StartNew(Warmup, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                }
            }
        }

        public string WaitServicesStatus(int parentHwnd)
        {
            return WaitServicesStatus(parentHwnd, CgmserverServices.DEFAULT_STARTUP_TIMEOUT_MILISECONDS);
        }

        public string WaitServicesStatus(int parentHwnd, int miliseconds)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+WaitServicesStatus|{DateTime.Now:o}|{parentHwnd}|{miliseconds}");
            Run();
            string res = string.Empty;
            bool done;
            try
            {
                // the form shows only when the server has not answered that all runs within the time (or the first answer's)
                done = warmupTask.Wait(miliseconds >= 0 ? miliseconds : FIRST_ANSWER_MILISECONDS, token);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*WaitServicesStatus|{DateTime.Now:o}|{e.Message}");
                done = true;
            }
            if (!done && !ServerInitProgressModel.IsIgnored)
            {
                res = ShowWaitForm(parentHwnd);
            }
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-WaitServicesStatus|{DateTime.Now:o}|{res}");
            return res;
        }

        // The wait form hosts WPF (ElementHost): kept in its own method, so that only a call that shows it needs WPF.
        private string ShowWaitForm(int parentHwnd)
        {
            var model = new ServerStartupWaitFormModel(this, warmupTask, new ValvivexContainer(), core);
            using (var form = new ServerStartupWaitForm2(model))
            {
                if (parentHwnd != -1 && parentHwnd != 0)
                {
                    form.ShowDialog((WinForms.IWin32Window)WinForms.NativeWindow.FromHandle(new IntPtr(parentHwnd)) ?? new AuthTest.WindowWrapper(new IntPtr(parentHwnd)));
                }
                else
                {
                    form.ShowDialog();
                }
                return form.LastResult ?? string.Empty;
            }
        }

        private WarmupResult Warmup()
        {
            var retriever = new ServicesStartupInfoCgmserverRetriever(core, 0);
            while (!token.IsCancellationRequested)
            {
                try
                {
                    message = retriever.RetrieveMessage();
                    if (message.UnstartedServiceCount <= 0)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*Warmup|{DateTime.Now:o}|{e.Message}");
                    if (message != null)
                    {
                        message = new StatusMessageAdaptor(message, retriever.IsAlive());
                    }
                }
                token.WaitHandle.WaitOne(POLL_PERIOD_MILISECONDS);
            }
            return new WarmupResult();
        }
    }
}
