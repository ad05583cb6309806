namespace SyreLio.EtherCATConfig.Model
{
    //--- Accept Options
    public enum ScanAccept
    {
        Equal,
        NoEqual,
        NoEqualOnlyGallerexRevision,
        NoEqualBoot,
        NewOnlyIO
    };
}
