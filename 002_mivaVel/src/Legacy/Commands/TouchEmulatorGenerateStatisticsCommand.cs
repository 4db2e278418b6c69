/*
 * Command that, when executed, asks the TouchEmulatorModel singleton to generate its statistics;
 * the mapped event passed in is not used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Input;
using mivaVel.Legacy.Commands;
using mivaVel.Legacy.Events;
using mivaVel.Legacy.Model;

namespace mivaVel.Legacy.Commands
{
    public class TouchEmulatorGenerateStatisticsCommand : ICommand
    {
        public void Execute(MappedEventBase e)
        {
            TouchEmulatorModel.Instance.GenerateStatistics();
        }
    }
}
