/*
 * Describes one field of an order as a plain property bag with no logic of its own: RzOrder
 * appends its Code to the DALM command, names a response column after its Kzf or Name with ClrType
 * as the column type, and collects DecimalPlace into a per-field map.
 */
using System;

namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// Die Klasse hällt alle nötigen Variablen um einen RzField zu identifizieren/Erzeugen bzw. Arbeiten zu können.
    /// Für genauere beschreibungen der Varaiblen auf die RZTabellen schauen im Paket "DALTEVOData".
    /// </summary>
    public class RzField
    {
        private RzFieldTypeEnum _rzFieldType;
        private Type _clrType;
        /// <summary>
        /// RzOrderDefinition.AddField uses this as the dictionary key, so two fields with the same
        /// name in one order make the add throw.
        /// </summary>
        private string _name;
        private int _length;
        private string _kzf;
        private string _code;
        /// <summary>
        /// Null means the field is left out of RzOrder.GetFieldNameToDecimalPlace.
        /// </summary>
        private int? _decimalPlace;
        private int? _fieldID;
        private int _pos;

        public RzFieldTypeEnum RzFieldType
        {
            get { return _rzFieldType; }
            set { _rzFieldType = value; }
        }
        public Type ClrType
        {
            get { return _clrType; }
            set { _clrType = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }
        public string Kzf
        {
            get { return _kzf; }
            set { _kzf = value; }
        }
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }
        public int? DecimalPlace
        {
            get { return _decimalPlace; }
            set { _decimalPlace = value; }
        }
        public int? FieldID
        {
            get { return _fieldID; }
            set { _fieldID = value; }
        }
        public int Pos { 
            get { return _pos; }
            set { _pos = value; }
        }
    }


}
