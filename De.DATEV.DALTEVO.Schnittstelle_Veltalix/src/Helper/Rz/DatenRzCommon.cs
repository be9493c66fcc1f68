/*
 * Extends the framework request base with a query flag, a result DataSet and a save step defined
 * by subclasses.
 */
using System.Data;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz
{
    public abstract class DatenRzCommon : De.Torderel.DALTEVO.Framework.RZ.DatenRZ
    {
        public bool UseNachberWerte { get; set; }

        public DataSet ResultDataSet { get; set; }

        public abstract void SaveAbstract();
    }
}
