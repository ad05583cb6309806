namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Hardware variant of a new-generation drive or network node. The PAL sections of a firmware
    /// file are per variant (SCORE, GCON A/C/E; the LP names are the WS[8] answers 0-3 of the same
    /// boards); STAR, CAN, ECAT and MLTM are the codes a network node reports in object 0x2F05;
    /// Gold, CopperGold, EasyGold and Platinum pick the FoE PAL file type. The other spellings are
    /// those of the screens.
    /// </summary>
    public enum HardwareType : ushort
    {
        Undefined = 0,
        None = Undefined,
        UNDEFINED = Undefined,
        Not_Defined = Undefined,
        emcNoDrive = Undefined,
        SCORE = 1,
        Score = SCORE,
        LP1st = SCORE,
        GCONA = 2,
        GCON_A = GCONA,
        Gcona = GCONA,
        LP2nd = GCONA,
        GCONC = 3,
        GCON_C = GCONC,
        Gconc = GCONC,
        IQLP = GCONC,
        GCONE = 4,
        GCON_E = GCONE,
        Gcone = GCONE,
        LP3rd = GCONE,
        GCON = 5,
        RINI = 6,
        SinglePhase = 7,
        NGStepperModule = 8,
        VanillaFresh = 9,
        DC_SYNMME = 10,
        STAR = 0x10,
        CAN = 0x11,
        ECAT = 0x12,
        MLTM = 0x13,
        Gold = 0x20,
        CopperGold = 0x21,
        EasyGold = 0x22,
        Platinum = 0x23
    }
}
