using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Follows which kinds of device the workspace has connected and raises ButtonsVisibilityChange
    /// when the first device of a kind connects (AtLeastOne...) and when the last one disconnects
    /// (No...), so the ribbon tabs can enable their device buttons.
    /// </summary>
    public class ButtonsVisibility
    {
        private static ButtonsVisibility _instance;
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Kinds of device with their first-connected and last-disconnected events.
        /// </summary>
        private static readonly List<Tuple<Func<TargetModel, bool>, ButtonsVisibilityEventType, ButtonsVisibilityEventType>> Kinds =
            new List<Tuple<Func<TargetModel, bool>, ButtonsVisibilityEventType, ButtonsVisibilityEventType>>
            {
                Kind(IsGmasCAN, ButtonsVisibilityEventType.AtLeastOneGmasCANConnected, ButtonsVisibilityEventType.NoGmasCANConnected),
                Kind(IsGmasEtherCAT, ButtonsVisibilityEventType.AtLeastOneGmasEtherCATConnected, ButtonsVisibilityEventType.NoGmasEtherCATConnected),
                Kind(IsGmas, ButtonsVisibilityEventType.AtLeastOneGmasConnected, ButtonsVisibilityEventType.NoGmasConnected),
                Kind(IsPlatDrive, ButtonsVisibilityEventType.AtLeastOnePlatConnected, ButtonsVisibilityEventType.NoPlatConnected),
                Kind(IsGold, ButtonsVisibilityEventType.AtLeastOneNGConnected, ButtonsVisibilityEventType.NoNGConnected),
                Kind(IsSimpliq, ButtonsVisibilityEventType.AtLeastOneSimpliqConnected, ButtonsVisibilityEventType.NoSimpliqConnected),
                Kind(IsSimpliqHost, ButtonsVisibilityEventType.AtLeastOneSimpliqHostConnected, ButtonsVisibilityEventType.NoSimpliqHostConnected),
                Kind(IsDGoldHost, ButtonsVisibilityEventType.AtLeastOneGoldHostConnected, ButtonsVisibilityEventType.NoGoldHostConnected),
            };

        /// <summary>
        /// Kinds of device whose every connect and disconnect is raised.
        /// </summary>
        private static readonly List<Tuple<Func<TargetModel, bool>, ButtonsVisibilityEventType, ButtonsVisibilityEventType>> EachDeviceKinds =
            new List<Tuple<Func<TargetModel, bool>, ButtonsVisibilityEventType, ButtonsVisibilityEventType>>
            {
                Kind(IsGoldOnEtherCAT, ButtonsVisibilityEventType.GoldConnectedEcat, ButtonsVisibilityEventType.GoldDisconnectedEcat),
                Kind(IsSimpliq, ButtonsVisibilityEventType.SimpliqConnectedUsb, ButtonsVisibilityEventType.SimpliqDisconnectedUsb),
            };

        /// <summary>
        /// The targets that were connected at the last look.
        /// </summary>
        private HashSet<TargetModel> _connectedTargets = new HashSet<TargetModel>();

        private ButtonsVisibility()
        {
            MainModel.Instance.Workspace.AddTargetEvent += Workspace_TargetsChanged;
            MainModel.Instance.Workspace.RemoveTargetEvent += Workspace_TargetsChanged;
            MainModel.Instance.Workspace.ChangeStatusEvent += Workspace_TargetsChanged;
            _connectedTargets = new HashSet<TargetModel>(ConnectedTargets());
        }

        public static ButtonsVisibility Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new ButtonsVisibility();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// Raised for each change in the connected kinds of device.
        /// </summary>
        public event EventHandler<ButtonsVisibilityEventArgs> ButtonsVisibilityChange;

        #region Connected kinds

        public bool AtLeastOneGmasConnected()
        {
            return ConnectedTargets().Any(IsGmas);
        }

        public bool AtLeastOneGoldConnected()
        {
            return ConnectedTargets().Any(IsGold);
        }

        public bool AtLeastOneSimpliqConnected()
        {
            return ConnectedTargets().Any(IsSimpliq);
        }

        public bool AtLeastOneSimpliqHostConnected()
        {
            return ConnectedTargets().Any(IsSimpliqHost);
        }

        public bool AtLeastOneDGoldHostConnected()
        {
            return ConnectedTargets().Any(IsDGoldHost);
        }

        public bool AtLeastOnePlatDriveConnected()
        {
            return ConnectedTargets().Any(IsPlatDrive);
        }

        #endregion

        #region Private methods

        private static Tuple<Func<TargetModel, bool>, ButtonsVisibilityEventType, ButtonsVisibilityEventType> Kind(Func<TargetModel, bool> isKind, ButtonsVisibilityEventType connected, ButtonsVisibilityEventType disconnected)
        {
            return Tuple.Create(isKind, connected, disconnected);
        }

        private static bool IsGmas(TargetModel target)
        {
            return target.IsMaestro();
        }

        private static bool IsGmasCAN(TargetModel target)
        {
            return target.IsCanMaestro();
        }

        private static bool IsGmasEtherCAT(TargetModel target)
        {
            return target.IsEthercatMaestro();
        }

        /// <summary>
        /// A Gold drive connected directly.
        /// </summary>
        private static bool IsGold(TargetModel target)
        {
            return target.TargetType == TargetType.DriveNG && !target.IsPlatinumDrive();
        }

        /// <summary>
        /// A Platinum drive connected directly.
        /// </summary>
        private static bool IsPlatDrive(TargetModel target)
        {
            return target.TargetType == TargetType.DrivePlatinum || (target.TargetType == TargetType.DriveNG && target.IsPlatinumDrive());
        }

        /// <summary>
        /// A SimplIQ drive connected directly.
        /// </summary>
        private static bool IsSimpliq(TargetModel target)
        {
            return target.TargetType == TargetType.DriveSimpleIQ;
        }

        private static bool IsSimpliqHost(TargetModel target)
        {
            return target.TargetType == TargetType.DriveSimpleIQGMASHost;
        }

        private static bool IsDGoldHost(TargetModel target)
        {
            return target.TargetType == TargetType.DriveNGGMASHost;
        }

        private static bool IsGoldOnEtherCAT(TargetModel target)
        {
            return target.TargetType == TargetType.DriveNGGMASNetwork;
        }

        private static List<TargetModel> ConnectedTargets()
        {
            return MainModel.Instance.Workspace.Targets.Where(target => target != null && target.Connected).ToList();
        }

        private void Workspace_TargetsChanged(object sender, TargetModelEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Compares the connected targets with the last look and raises the changes.
        /// </summary>
        private void Refresh()
        {
            List<ButtonsVisibilityEventType> changes = new List<ButtonsVisibilityEventType>();

            lock (syncRoot)
            {
                HashSet<TargetModel> previous = _connectedTargets;
                HashSet<TargetModel> current = new HashSet<TargetModel>(ConnectedTargets());
                _connectedTargets = current;

                foreach (var kind in Kinds)
                {
                    bool before = previous.Any(kind.Item1);
                    bool now = current.Any(kind.Item1);
                    if (now != before)
                    {
                        changes.Add(now ? kind.Item2 : kind.Item3);
                    }
                }

                foreach (var kind in EachDeviceKinds)
                {
                    changes.AddRange(current.Where(target => !previous.Contains(target) && kind.Item1(target)).Select(target => kind.Item2));
                    changes.AddRange(previous.Where(target => !current.Contains(target) && kind.Item1(target)).Select(target => kind.Item3));
                }
            }

            EventHandler<ButtonsVisibilityEventArgs> handler = ButtonsVisibilityChange;
            if (handler != null)
            {
                foreach (ButtonsVisibilityEventType change in changes)
                {
                    handler(this, new ButtonsVisibilityEventArgs(change));
                }
            }
        }

        #endregion
    }
}
