/*
 * Loads an XML layout schema once and turns it into lookup tables for each kind of page. For each
 * section element, the base attribute picks one of six value-map lists and one of six condition
 * sets. The type attribute decides whether the section's entries are taken as written or repeated
 * once per line of a range. AddValueMap turns each value-map element into a ValueMap subclass
 * chosen by its type attribute, and it uses the English attribute variants when the culture given
 * to Init is English. All state is static and shared: Init must run before any property is read,
 * and a second call replaces every array and condition set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
  public static class BNSchema
  {
    /// <summary>
    /// Filled only by Init, so these arrays are null until it has run. Each holds the value maps of
    /// one section base, in schema order.
    /// </summary>
    private static ValueMap[] bn1ValueMaps;
    private static ValueMap[] bn2ValueMaps;
    private static ValueMap[] bn3ValueMaps;
    private static ValueMap[] laValueMaps;
    private static ValueMap[] nbaValueMaps;
    private static ValueMap[] separatorValueMaps;
    private static Sum[] sumMaps;

    public static ValueMap[] BN1ValueMaps
    {
      get { return bn1ValueMaps; }
    }

    public static ValueMap[] BN2ValueMaps
    {
      get { return bn2ValueMaps; }
    }

    public static ValueMap[] BN3ValueMaps
    {
      get { return bn3ValueMaps; }
    }

    public static ValueMap[] LAValueMaps
    {
      get { return laValueMaps; }
    }

    public static ValueMap[] NBAValueMaps
    {
      get { return nbaValueMaps; }
    }

    public static Sum[] SumMaps
    {
      get { return sumMaps; }
    }

    /// <summary>
    /// Lists each distinct FullName once, in the order the maps were first added. Several maps may
    /// share one FullName, so the list can be shorter than the map array. Reading this before Init
    /// throws, because the array is still null.
    /// </summary>
    public static string[] BN1FieldIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (ValueMap valueMap in bn1ValueMaps)
        {
          if (!fieldIds.Contains(valueMap.FullName))
            fieldIds.Add(valueMap.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    public static string[] BN2FieldIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (ValueMap valueMap in bn2ValueMaps)
        {
          if (!fieldIds.Contains(valueMap.FullName))
            fieldIds.Add(valueMap.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    public static string[] BN3FieldIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (ValueMap valueMap in bn3ValueMaps)
        {
          if (!fieldIds.Contains(valueMap.FullName))
            fieldIds.Add(valueMap.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    public static string[] LAFieldIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (ValueMap valueMap in laValueMaps)
        {
          if (!fieldIds.Contains(valueMap.FullName))
            fieldIds.Add(valueMap.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    public static string[] NBAFieldIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (ValueMap valueMap in nbaValueMaps)
        {
          if (!fieldIds.Contains(valueMap.FullName))
            fieldIds.Add(valueMap.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    /// <summary>
    /// Removes duplicates the same way as the value-map ids, here over Sum.FullName, which is the
    /// sum's name followed by #System.Decimal.
    /// </summary>
    public static string[] SumIds
    {
      get
      {
        List<String> fieldIds = new List<String>();
        foreach (Sum sum in sumMaps)
        {
          if (!fieldIds.Contains(sum.FullName))
            fieldIds.Add(sum.FullName);
        }
        return fieldIds.ToArray();
      }
    }

    /// <summary>
    /// Each set collects the conditions of every section with that base, keyed by condition name,
    /// and is created anew by Init.
    /// </summary>
    private static Conditions bn1Conditions;
    private static Conditions bn2Conditions;
    private static Conditions bn3Conditions;
    private static Conditions laConditions;
    private static Conditions nbaConditions;
    private static Conditions separatorConditions;
    public static Conditions BN1Conditions
    {
      get { return bn1Conditions; }
    }

    public static Conditions BN2Conditions
    {
      get { return bn2Conditions; }
    }

    public static Conditions BN3Conditions
    {
      get { return bn3Conditions; }
    }

    public static Conditions LAConditions
    {
      get { return laConditions; }
    }

    public static Conditions NBAConditions
    {
      get { return nbaConditions; }
    }

    /// <summary>
    /// Set at the start of Init and read by AddValueMap. A ThreeLetterISOLanguageName of eng
    /// selects the _en attribute variants of the schema.
    /// </summary>
    public static CultureInfo _ciLanguage;
    public static void Init(string schemaFile, CultureInfo ciLanguage)
    {
      _ciLanguage = ciLanguage;
      // A missing file or malformed XML throws here, after the culture is set but before any array
      // or condition set is replaced.
      XDocument schema = XDocument.Load(schemaFile);
      List<ValueMap> lvmBN1 = new List<ValueMap>();
      List<ValueMap> lvmBN2 = new List<ValueMap>();
      List<ValueMap> lvmBN3 = new List<ValueMap>();
      List<ValueMap> lvmLA = new List<ValueMap>();
      List<ValueMap> lvmNBA = new List<ValueMap>();
      List<ValueMap> lvmSeparator = new List<ValueMap>();

      // The condition sets are replaced before the sections are read, while the value-map arrays
      // are swapped in only at the end. If a section throws, the old arrays stay next to new,
      // partly filled condition sets.
      bn1Conditions = new Conditions();
      bn2Conditions = new Conditions();
      bn3Conditions = new Conditions();
      laConditions = new Conditions();
      nbaConditions = new Conditions();
      separatorConditions = new Conditions();

      // Every section element anywhere in the schema is visited in document order, so each array
      // keeps the schema's order.
      foreach (XElement section in schema.Descendants("section"))
      {
        List<ValueMap> lvm;
        Conditions conditions;
        // The base attribute is required, and its value is compared case-sensitively.
        String itemBase = section.Attribute("base").Value;
        if (itemBase.Equals("bn1"))
        {
          lvm = lvmBN1;
          conditions = bn1Conditions;
        }
        else if (itemBase.Equals("bn2"))
        {
          lvm = lvmBN2;
          conditions = bn2Conditions;
        }
        else if (itemBase.Equals("bn3"))
        {
          lvm = lvmBN3;
          conditions = bn3Conditions;
        }
        else if (itemBase.Equals("la"))
        {
          lvm = lvmLA;
          conditions = laConditions;
        }
        else if (itemBase.Equals("nba"))
        {
          lvm = lvmNBA;
          conditions = nbaConditions;
        }
        else if (itemBase.Equals("separator"))
        {
          lvm = lvmSeparator;
          conditions = separatorConditions;
        }
        else
        {
          lvm = null;
          conditions = null;
        }

        // The type attribute decides how entries are read; a type other than the three handled
        // below adds nothing for that section.
        String itemOccurence = section.Attribute("type").Value;
        // A single section adds every condition and value map once, exactly as written.
        if (itemOccurence.Equals("single"))
        {
          foreach (XElement condition in section.Descendants("condition"))
            conditions.Add(condition, _ciLanguage);
          foreach (XElement valueMap in section.Descendants("value-map")) 
            AddValueMap(lvm, valueMap);
        }
        else if (itemOccurence.Equals("multiple_lines"))
        {
          // line-begin and line-end are both inclusive, so 3 and 5 add each condition and value
          // map three times, for rows 3, 4 and 5.
          int lineStart = int.Parse(section.Attribute("line-begin").Value);
          int lineEnd = int.Parse(section.Attribute("line-end").Value);

          // The query is lazy but yields the same elements on every pass, and the loop below edits
          // their attributes in place.
          IEnumerable<XElement> conds = section.Descendants("condition");
          for (int lIndex = lineStart; lIndex <= lineEnd; lIndex++)
          {
            foreach (XElement condition in conds)
            {
              // The English position, where given, moves to the line as the default one does.
              foreach (XAttribute rclAttr in (from attr in condition.Attributes() where attr.Name == "rcl" || attr.Name == "rcl_en" select attr))
              {
                String[] rcl = rclAttr.Value.Split(new char[] { ':' });
                rclAttr.Value = lIndex.ToString() + ":" + rcl[1] + ":" + rcl[2];
              }
              // Because the attribute is changed in place, each pass appends to the name left by
              // the previous one, so c becomes c3, then c34, then c345. Conditions.Add throws if a
              // resulting name already exists in the set.
              condition.Attribute("name").Value = condition.Attribute("name").Value + lIndex.ToString();
              conditions.Add(condition, _ciLanguage);
            }
          }
          IEnumerable<XElement> maps = section.Descendants("value-map");
          for (int lIndex = lineStart; lIndex <= lineEnd; lIndex++)
          {
            foreach (XElement valueMap in maps)
            {
              foreach (XAttribute rclAttr in (from attr in valueMap.Attributes() where attr.Name == "rcl" || attr.Name == "rcl_en" select attr))
              {
                String[] rcl = rclAttr.Value.Split(new char[] { ':' });
                rclAttr.Value = lIndex.ToString() + ":" + rcl[1] + ":" + rcl[2];
              }
              // The cond reference grows in the same sequence as the condition names above (c3,
              // c34, c345), so the value map made for each line points to the condition made for
              // that line.
              if (valueMap.Attribute("cond") != null)
                valueMap.Attribute("cond").Value = valueMap.Attribute("cond").Value + lIndex.ToString();
              AddValueMap(lvm, valueMap);
            }
          }
        }
        else if (itemOccurence.Equals("multiple_pages"))
        {
          foreach (XElement condition in section.Descendants("condition"))
              conditions.Add(condition, _ciLanguage);
          foreach (XElement valueMap in section.Descendants("value-map"))
            AddValueMap(lvm, valueMap);
        }
      }

      // The arrays replace the old ones only after every section has been read.
      bn1ValueMaps = lvmBN1.ToArray();
      bn2ValueMaps = lvmBN2.ToArray();
      bn3ValueMaps = lvmBN3.ToArray();
      laValueMaps = lvmLA.ToArray();
      nbaValueMaps = lvmNBA.ToArray();
      separatorValueMaps = lvmSeparator.ToArray();

      List<Sum> sms = new List<Sum>();
      // Sum elements are read from the whole schema rather than per section, and each needs name,
      // table, base and field-id attributes.
      foreach (XElement sum in schema.Descendants("sum"))
        sms.Add(new Sum(sum));
      sumMaps = sms.ToArray();
    }

    /// <summary>
    /// Builds one ValueMap from a value-map element and appends it to lvm. The type, name and rcl
    /// attributes are required and cond is optional; a missing required attribute throws
    /// NullReferenceException. An unrecognised type builds nothing and is skipped. For English, the
    /// _en variant of rcl, format or indicator is used where present, and otherwise the default
    /// attribute.
    /// </summary>
    private static void AddValueMap(List<ValueMap> lvm, XElement valueMap)
    {
      String valueMapType = valueMap.Attribute("type").Value;
      String name = valueMap.Attribute("name").Value;
      String rcl = valueMap.Attribute("rcl").Value;
      String cdtn = valueMap.Attribute("cond") == null ? null : valueMap.Attribute("cond").Value;

      ValueMap vm = null;
      switch (valueMapType)
      {
        case "text":
          vm = new TextValueMap(name, rcl, cdtn);
          break;
        case "vartext":
          vm = new VarTextValueMap(name, rcl, cdtn);
          break;
        case "num":
          // nk is required and must parse as an integer.
          int nk = Convert.ToInt32(valueMap.Attribute("nk").Value);
          vm = new NumValueMap(name, rcl, cdtn, nk);
          break;
        case "date":
          String format;
          // Any language other than English takes format; English takes format_en and falls back
          // to format when format_en is absent.
          switch (_ciLanguage.ThreeLetterISOLanguageName)
          {
            case "eng":
              format = valueMap.Attribute("format_en") == null ? valueMap.Attribute("format").Value : valueMap.Attribute("format_en").Value;
              break;
            default:
              format = valueMap.Attribute("format").Value;
              break;
          }

          vm = new DateValueMap(name, rcl, cdtn, format);
          break;
        // Only the position has an English variant for this type.
        case "nb-kennz":
          if (_ciLanguage.ThreeLetterISOLanguageName == "eng")
          {
            rcl = valueMap.Attribute("rcl_en") == null ? rcl : valueMap.Attribute("rcl_en").Value;
          }
          vm = new NBValueMap(name, rcl, cdtn);
          break;
        // Position and format can both differ for English, and each falls back to its default
        // attribute on its own.
        case "nbmonat":
          switch (_ciLanguage.ThreeLetterISOLanguageName)
          {
            case "eng":
              rcl = valueMap.Attribute("rcl_en") == null ? rcl : valueMap.Attribute("rcl_en").Value;
              format = valueMap.Attribute("format_en") == null ? valueMap.Attribute("format").Value : valueMap.Attribute("format_en").Value;
              break;
            default:
              format = valueMap.Attribute("format").Value;
              break;
          }
          vm = new NBMonatValueMap(name, rcl, cdtn, format);
          break;
        // The culture is passed on because MonatValueMap picks its month enum by it each time a
        // value is read.
        case "monat":
          if (_ciLanguage.ThreeLetterISOLanguageName == "eng")
          {
            rcl = valueMap.Attribute("rcl_en") == null ? rcl : valueMap.Attribute("rcl_en").Value;
          }
          vm = new MonatValueMap(name, rcl, cdtn, _ciLanguage);
          break;
        case "abrech-monat":
          if (_ciLanguage.ThreeLetterISOLanguageName == "eng")
          {
            rcl = valueMap.Attribute("rcl_en") == null ? rcl : valueMap.Attribute("rcl_en").Value;
          }
          vm = new AbrechMonatValueMap(name, rcl, cdtn, _ciLanguage);
          break;
        case "sum":
          // For sum maps, nk is how many trailing digits SumValueMap reads as decimal places.
          nk = Convert.ToInt32(valueMap.Attribute("nk").Value);
          vm = new SumValueMap(name, rcl, cdtn, nk);
          break;
        // ab-mon needs a second position, rcl2, which has no English variant.
        case "ab-mon":
          String rcl2 = valueMap.Attribute("rcl2").Value;
          vm = new AbMonValueMap(name, rcl, cdtn, rcl2);
          break;
        case "kind-frei":
          vm = new KindFreiValueMap(name, rcl, cdtn);
          break;
        // indicated needs both rcl2 and indicator; only the indicator text has an English variant,
        // and the positions are shared.
        case "indicated":
          rcl2 = valueMap.Attribute("rcl2").Value;
          String indicator = valueMap.Attribute("indicator").Value;
          if (_ciLanguage.ThreeLetterISOLanguageName == "eng") {
            indicator = valueMap.Attribute("indicator_en") == null ? indicator : valueMap.Attribute("indicator_en").Value;
          }
          vm = new ZusatzinfoMap(name, rcl, cdtn, rcl2, indicator);
          break;
        // The three number maps need a separator attribute, because they locate their value by
        // searching the line for it.
        case "bnr":
            String sep = valueMap.Attribute("separator").Value;
            vm = new BNrValueMap(name, rcl, cdtn, sep);
          break;
        case "mnr":
            sep = valueMap.Attribute("separator").Value;
          vm = new MNrValueMap(name, rcl, cdtn, sep);
          break;
        case "pnr":
            sep = valueMap.Attribute("separator").Value;
          vm = new PNrValueMap(name, rcl, cdtn, sep);
          break;
      }
      // vm stays null only for an unknown type.
      if (vm != null)
        lvm.Add(vm);
    }
  }
}
