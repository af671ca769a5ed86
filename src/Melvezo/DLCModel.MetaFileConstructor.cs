namespace Melvezo
{
    public partial class DLCMetaFile
    {
        /// <summary>
        /// The (empty) file list of the DLC; its List.txt is under def.Path.
        /// </summary>
        public DLCMetaFile(DLCDef def)
        {
            Def = def;
        }
    }
}
