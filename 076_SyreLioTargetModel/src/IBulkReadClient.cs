/*
 * Extends the bulk-read designer contract with one read-only flag and one settable flag.
 */
namespace SyreLio.Target.Model
{
    public interface IBulkReadClient : IBulkReadDesigner
    {
        bool IsBulkReadConfigured { get; }
        bool IsBulkReadNeedBeConfigured { get; set; }
    }
}
