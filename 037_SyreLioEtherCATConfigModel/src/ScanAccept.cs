/*
 * Fifteen outcomes numbered 0 to 14 by position. Equal is 0 and so the default, and inserting a
 * member shifts every later value.
 */
namespace SyreLio.EtherCATConfig.Model
{
    //--- Accept Options
    public enum ScanAccept
    {
        Equal,
        NoEqual,
        NoEqualOnlyGallerexRevision,
        NoEqualBoot,
        NewOnlyIO,
        CompareAuto,
        CompareModular,
        RevisionChange,
        EsiMissing,
        CompareCan,
        ListNotEqualBeepValues,
        ListNotEqualDriveId,
        ThereIsNoExistingConfiguration,
        ListNotEqualProductCode,
        Bootstrap
    };
}
