/*
 * Evaluates schema conditions against the lines of a page. Conditions.Add builds a Condition from
 * a condition element, using the English position and reference value where available, and stores
 * it under its name. A value map or another condition names its condition in cond. IsFalse reads
 * the text at the condition's position and compares it with the reference value, and a true result
 * makes the caller skip its field. Conditions can chain, because a condition's own cond is checked
 * before its text is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    /// <summary>
    /// A value map is used to extract a value from a text file, a barcode or another source
    /// </summary>
    public class Condition : ValueMap
    {
        private String comp;
        private String refVal;

        public Condition(String n, String rcl, String cd, String cp, String v)
        {
            name = n;
            type = "System.String";
            int s;
            GetRCL(rcl, out row, out s, out col, out len);
            cond = cd;
            comp = cp;
            refVal = v;
        }

        /// <summary>
        /// The program needs to know if a field is used or not. If the condition is set to false, the field is not requestet by the program
        /// Usually this is used for table - is a charackter (the first in a table cell) bold or not
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="conditions"></param>
        /// <returns>true, if the value is not there (!)</returns>
        public Boolean IsFalse(String[] lines, Conditions conditions)
        {
            // Each comparison reads as reference, operator, extracted text, using culture-aware
            // string comparison. With comp > and reference 5, a page text of 3 gives CompareTo 1,
            // so IsFalse returns false and the field is used. Numbers compare as text, so 10
            // counts as less than 9. An unknown comp always returns false, so the field is used.
            switch (comp)
            {
                case "==":
                    return !refVal.Equals(Value(lines, conditions));
                case "!=":
                    return refVal.Equals(Value(lines, conditions));
                case ">=":
                    return refVal.CompareTo(Value(lines, conditions)) < 0;
                case "<=":
                    return refVal.CompareTo(Value(lines, conditions)) > 0;
                case ">":
                    return refVal.CompareTo(Value(lines, conditions)) <= 0;
                case "<":
                    return refVal.CompareTo(Value(lines, conditions)) >= 0;
                case "isNum":
                    int i;
                    // isNum fails on an empty text, which is also what Value returns when the
                    // field is missing or its own condition fails.
                    return !Int32.TryParse(Value(lines, conditions), out i);
                case "contains":
                    return !Value(lines, conditions).Contains(refVal);
                case "containsNot":
                    return Value(lines, conditions).Contains(refVal);
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Return the trimmed text the condition is checked against
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override String Value(string[] lines, Conditions conditions)
        {
            // An unmet parent condition yields an empty string instead of null, so the comparisons
            // above never receive null. cond must name a condition in the same set, or the indexer
            // throws KeyNotFoundException.
            if (cond != null && conditions[cond].IsFalse(lines, conditions))
                return "";
            String val = GetText(lines);
            if (val == null)
                return "";
            return val.Trim();
        }
    }

    /// <summary>
    /// All conditions of a section, looked up by their names
    /// </summary>
    public class Conditions : Dictionary<String, Condition>
    {
        public void Add(XElement condElem, CultureInfo ciLanguage)
        {
            String rcl;
            String val;
            String name = condElem.Attribute("name").Value;
            String cd = condElem.Attribute("cond") == null ? null : condElem.Attribute("cond").Value;
            String comp = condElem.Attribute("comp").Value;
            switch (ciLanguage.ThreeLetterISOLanguageName)
            {
                case "eng":
                    rcl = condElem.Attribute("rcl_en") == null ? condElem.Attribute("rcl").Value : condElem.Attribute("rcl_en").Value;
                    val = condElem.Attribute("val_en") == null ? condElem.Attribute("val").Value : condElem.Attribute("val_en").Value;
                    break;
                default:
                    rcl = condElem.Attribute("rcl").Value;
                    val = condElem.Attribute("val").Value;
                    break;
            }
            // Dictionary.Add throws ArgumentException on a duplicate name, so condition names must
            // be unique within one section base.
            base.Add(name, new Condition(name, rcl, cd, comp, val));
        }
    }
}
