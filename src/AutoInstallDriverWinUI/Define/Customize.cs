/*
 * Gives named integer codes to brand customisations, one constant per variant. The numbers are not
 * contiguous (2, 6, 10 and others are absent) and no two names share a value, so code comparing
 * against these constants can tell every variant apart.
 */
namespace AutoInstallDriverWinUI.Define
{
    /// <summary>
    /// Because these are const, each value is copied into the code that uses it at compile time, so
    /// renumbering one means rebuilding every user.
    /// </summary>
    public class Customize
    {
        public const int Standard = 1;
        public const int Zenvalio = 3;
        public const int Welvolin_COML = 4;
        public const int Briratix = 5;
        public const int ZenviLor = 7;
        public const int Monster = 8;
        public const int BRATEVEL = 9;
        public const int SOLRELOR = 11;
        public const int Welvolin = 17;
        public const int Elsavia = 18;
        public const int Taltaro = 21;
        public const int Fenvebex = 22;
        public const int Cyberex = 23;
        public const int Galmefen = 24;
        public const int Zenvalio_Z = 26;
        public const int Welvolin_Mini = 27;
        public const int Monster_GR = 32;
        public const int BRABEVIA = 33;
        public const int TorveDex = 36;
        public const int QUADATIX = 37;
        public const int TorvoMex = 38;
        public const int Veldarex = 39;
        public const int CYBELIO = 40;
        public const int ZENDELIN = 41;
        public const int NV = 42;
        public const int Veldarex_lorlevio = 43;
        public const int Calriria = 45;
        public const int Zenvalio_LC = 46;
        public const int Bluechip = 47;
        public const int PC_Components = 48;
        public const int Zendefen = 49;
        public const int Torrerel = 50;
        public const int Carbon = 51;
        public const int RENNOTIA = 52;
        public const int FENNOTIX = 53;
        public const int Tera = 54;
        /// <summary>
        /// The _GX entries take numbers of their own, 55 to 60 and 65, separate from the numbers of
        /// their base names.
        /// </summary>
        public const int STD_GX = 55;
        public const int Welvolin_GX = 56;
        public const int BRATEVEL_GX = 57;
        public const int Monster_GX = 58;
        public const int SOLRIREN = 59;
        public const int Zenvalio_GX = 60;
        public const int Dalravia = 61;
        public const int Game_Welterel = 62;
        public const int PeldeZo = 63;
        public const int ZalveRex = 64;
        public const int DAC_GX = 65;
    }
}
