using raldezo.Startup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace raldezo
{
    /// <summary>
    /// Model průběhu inicializace klienta na pozadí (plán operací a jejich stav z IServerInitProgress.ProgressObserver)
    /// pro čekací formulář. Uživatel může čekání ignorovat (IsIgnored platí pro celý proces).
    /// </summary>
    public class ServerInitProgressModel : INotifyPropertyChanged, IDisposable
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(ServerInitProgressModel).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ServerInitProgressModel), "1");
        private static volatile bool isIgnored;

        private readonly IServerInitProgress serverInitProgress;
        private readonly Dictionary<PlanedOperaionKey, PlanedOperaion> states = new Dictionary<PlanedOperaionKey, PlanedOperaion>();
        private IDisposable subscription;

        public ServerInitProgressModel(IServerInitProgress serverInitProgress)
        {
            this.serverInitProgress = serverInitProgress;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static bool IsIgnored => isIgnored;

        public static void SetIgnored()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|SetIgnored|{DateTime.Now:o}");
            isIgnored = true;
        }

        public string AisType => serverInitProgress.AisType;

        public bool CanClose => serverInitProgress.BackgroutInitComplete;

        public Item[] Items
        {
            get
            {
                lock (states)
                {
                    return serverInitProgress.InitPlan
                        .Select(key => states.TryGetValue(key, out PlanedOperaion op)
                            ? new Item($"{key.Name}: {StateText(op.State)}", null, null, op.Exception)
                            : new Item(key.Name, null, null))
                        .ToArray();
                }
            }
        }

        public void Init(IScheduler scheduler)
        {
            var progress = serverInitProgress.ProgressObserver;
            if (scheduler != null)
            {
                progress = progress.ObserveOn(scheduler);
            }
            subscription = progress.Subscribe(op =>
            {
                lock (states)
                {
                    states[op.Key] = op;
                }
                UpdateGui();
            });
        }

        public void UpdateGui()
        {
            serverInitProgress.WaitFormTimerTick();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Items)));
        }

        public void Dispose()
        {
            subscription?.Dispose();
            subscription = null;
        }

        private static string StateText(ProgressState state)
        {
            switch (state)
            {
                case ProgressState.Running: return "probíhá";
                case ProgressState.Finished: return "dokončeno";
                case ProgressState.Failed: return "selhalo";
                default: return "přeskočeno";
            }
        }
    }
}
