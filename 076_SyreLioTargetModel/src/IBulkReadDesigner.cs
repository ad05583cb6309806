/*
 * Contract exposing two settable lists: bulk-read parameters and the target models used for
 * bulk-read configuration.
 */
using System.Collections.Generic;
namespace SyreLio.Target.Model
{
    public interface IBulkReadDesigner
    {
        List<BulkReadParam> BulkReadParams { get; set; }
        List<TargetModel> BulkReadConfig { get; set; }
    }
}
