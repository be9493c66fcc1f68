/*
 * Persists the state of a Windows Forms control tree in one database table and restores it. The
 * constructor loads the whole settings table into a DataSet through DBFunctions.
 * LoadControlSettings then picks the rows for one form number, follows each row's dot-separated
 * key down the Controls collections, and writes the stored value into the TextBox, CheckBox,
 * ComboBox or RadioButton it finds. The SaveControlSettings overloads do the reverse:
 * GetControlPaths and GetLeafLevelPath list every leaf control as a dot path, matching rows are
 * updated or new rows added, and UpdateTable writes the DataSet back through the adapter. Each
 * instance has its own adapter and DataSet, filled by its constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public class SettingsForms : IDisposable
    {
        /// <summary>
        /// Supplies dataset loading, row filtering and the table update; every public method goes
        /// through it.
        /// </summary>
        private DBFunctions _myDBFunctions;

        /// <summary>
        /// Filled by the constructor; both save overloads use it to write the table back.
        /// </summary>
        private SqlDataAdapter _daAdapter;

        /// <summary>
        /// Cache of the whole settings table for all form numbers; rows are read and changed here
        /// and reach the database only when a save calls UpdateTable.
        /// </summary>
        private DataSet _dsSetting;

        //Konstanten
        private const string _strDBSchema = "Torderel";
        private const string _strTableSetting = "u_cpwsfw_settings";

        private const string _strTypeFloat = "Float";

        /// <summary>
        /// Compared with GetType().Name, the exact runtime type name, so a class derived from one
        /// of these controls has another name and is passed over by load and save.
        /// </summary>
        private const string _strTextBox = "TextBox";
        private const string _strCheckBox = "CheckBox";
        private const string _strComboBox = "ComboBox";
        private const string _strRadioButton = "RadioButton";

        /// <summary>
        /// Columns are addressed by ordinal through Convert.ToInt32 of these members, so the
        /// table's column order must be SetID, SetSchluessel, SetWert, SetFormularnummer,
        /// SetDatentyp as 0 to 4. The name SetFormularnummer is also used as the column name in the
        /// row filter.
        /// </summary>
        private enum SettingSpalten
        {
            SetID,
            SetSchluessel,
            SetWert,
            SetFormularnummer,
            SetDatentyp
        }

        public SettingsForms(DBFunctions myDBFunctions)
        {
            _myDBFunctions = myDBFunctions;

            // Reads the complete table once; all later loads and saves work on this in-memory
            // copy, so rows added to the database after construction are not seen until a new
            // instance is created.
            _dsSetting = _myDBFunctions.GetDataSet(DBSQLStatements.GetSelectSQL(_strTableSetting, _strDBSchema), _strTableSetting, out _daAdapter);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes and nulls this instance's adapter and DataSet, so it cannot load or save
        /// afterwards.
        /// </summary>
        protected virtual void Dispose(bool bCleanNative)
        {
            if (bCleanNative)
            {
                if (_daAdapter != null)
                {
                    _daAdapter.Dispose();
                }
                _daAdapter = null;

                if (_dsSetting != null)
                {
                    _dsSetting.Dispose();
                }
                _dsSetting = null;
            }
        }

        /// <summary>
        /// Restores controls from the rows whose SetFormularnummer equals iSettingType. controls
        /// must be the Controls of the top-level control the keys were built from, since saved
        /// paths start just below the control that has no parent.
        /// </summary>
        public void LoadControlSettings(int iSettingType, Control.ControlCollection controls)
        {
            DataRow[] drSettings;

            // For iSettingType 7 the filter reads SetFormularnummer = '7'; the row selection
            // itself happens in DBFunctions.
            drSettings = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType.ToString() + "'", _dsSetting, _strTableSetting);
            
            try
            {
                foreach (DataRow drSetting in drSettings)
                {
                    // Each row has its own try, so a bad row (control not found, value in the
                    // wrong format) is logged at Info level and the remaining rows are still
                    // applied.
                    try
                    {
                        // A key such as panel1.txtName splits into panel1 and txtName; every part
                        // but the last selects a child collection by control name, and the last
                        // names the control itself.
                        string[] cPath = drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().Split('.');

                        Control.ControlCollection ctrls = controls;
                        for (int i = 0; i < cPath.Length - 1; i++)
                        {
                            // The string indexer returns null when no child has that name, so a
                            // renamed or removed container ends in a NullReferenceException that
                            // the per-row catch logs.
                            ctrls = ctrls[cPath[i]].Controls;
                        }

                        // Only the four listed types are restored; a row whose control has any
                        // other type is passed over without a log entry.
                        switch (ctrls[cPath[cPath.Length - 1]].GetType().Name)
                        {
                            case _strTextBox:
                                TextBox txBox = (TextBox)ctrls[cPath[cPath.Length - 1]];
                                // Text is set exactly as stored, with no conversion by the data
                                // type.
                                txBox.Text = drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString();
                                // Tag carries the stored data type on the control; saving reads
                                // Tag only when it creates a new row.
                                txBox.Tag = drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strCheckBox:
                                CheckBox chkbox = (CheckBox)ctrls[cPath[cPath.Length - 1]];
                                // Saving stores bool.ToString(), that is True or False, which
                                // Convert.ToBoolean parses back; any other text throws
                                // FormatException and the row is skipped.
                                chkbox.Checked = System.Convert.ToBoolean(drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                chkbox.Tag = drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strComboBox:
                                ComboBox cboBox = (ComboBox)ctrls[cPath[cPath.Length - 1]];
                                // The value is a saved SelectedIndex. An index beyond the list
                                // clears the selection: with 3 items a stored 5 is greater than 2
                                // and gives -1. A stored -1 (nothing selected at save time) takes
                                // the else branch and also clears it; values below -1 make the
                                // SelectedIndex setter throw, which the row's catch logs.
                                if (Convert.ToInt32(drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString()) > cboBox.Items.Count - 1)
                                {
                                    cboBox.SelectedIndex = -1;
                                }
                                else
                                {
                                    cboBox.SelectedIndex = Convert.ToInt32(drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                }
                                cboBox.Tag = drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                            case _strRadioButton:
                                RadioButton radBtn = (RadioButton)ctrls[cPath[cPath.Length - 1]];
                                // Setting Checked to true on an auto-checking RadioButton unchecks
                                // its siblings in the same container, so the order of the rows
                                // affects which button of a group ends up checked.
                                radBtn.Checked = System.Convert.ToBoolean(drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString());
                                radBtn.Tag = drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)].ToString();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingService.Log(LogLevelEnum.Info, "LoadControlSettings: " + ex.Message);
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Exceptions inside the loop are caught per row, so this handles a null
                // drSettings, for which foreach throws before any row is read.
                LoggingService.Log(LogLevelEnum.Warn, "LoadControlSettings: DataSet ist leer! " + ex.Message);
            }
        }


        /// <summary>
        /// Stores the current state of all supported leaf controls under iSettingType, then saves
        /// the table. Existing rows are matched by key regardless of case and only SetWert is
        /// updated; missing rows get key, value, form number and the control's Tag as data type, or
        /// an empty string when Tag is null. SetDatentyp of an existing row is never changed here.
        /// </summary>
        public Result SaveControlSettings(int iSettingType, Control.ControlCollection controls)
        {
            DataRow[] drSettings;

            // Snapshot of this form's rows taken before any change; rows added during this call
            // are not in it, so they are never matched by a later path within the same call.
            drSettings = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType.ToString() + "'", _dsSetting, _strTableSetting);

            try
            {
                List<string> ctrlPathList = new List<string>();
                // Paths come from the same tree that is walked below, so lookups succeed unless
                // two sibling controls share a Name; then the indexer returns the first of them
                // for both paths and the second is never stored.
                GetControlPaths(controls, ref ctrlPathList);

                // Unlike loading there is no per-control try: the first exception ends the loop,
                // the remaining controls are not stored, and the table update at the end still
                // runs for what was changed so far.
                foreach(string ctrlPath in ctrlPathList)
                {
                    string[] cPath = ctrlPath.Split('.');

                    Control.ControlCollection ctrls = controls;
                    for (int i = 0; i < cPath.Length - 1; i++)
                    {
                        ctrls = ctrls[cPath[i]].Controls;
                    }

                    switch (ctrls[cPath[cPath.Length - 1]].GetType().Name)
                    {
                        case _strTextBox:
                            TextBox txBox = (TextBox)ctrls[cPath[cPath.Length - 1]];
                            // ctrlSearched is declared in this case and reused by the later cases,
                            // which share the switch's scope.
                            bool ctrlSearched = false;
                            string textVal = txBox.Text;
                            for (int i = 0; i < drSettings.Length; i++)
                            {
                                DataRow drSetting = drSettings[i];
                                if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                {
                                    // The value is written only when it differs, so a row whose
                                    // value is unchanged is not touched.
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != textVal)
                                        drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = textVal;
                                    ctrlSearched = true;
                                    break;
                                }
                            }
                            if (ctrlSearched == false)
                            {
                                // dtSettings is the settings table inside _dsSetting itself, so
                                // Rows.Add places the new row there with state Added.
                                DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                DataRow drSetting = dtSettings.NewRow();
                                drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = textVal;
                                drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (txBox.Tag != null)
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = txBox.Tag.ToString();
                                else
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                dtSettings.Rows.Add(drSetting);
                                _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(drSettings);
                            break;
                        case _strCheckBox:
                            CheckBox chkbox = (CheckBox)ctrls[cPath[cPath.Length - 1]];
                            ctrlSearched = false;
                            for (int i = 0; i < drSettings.Length; i++)
                            {
                                DataRow drSetting = drSettings[i];
                                if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                {
                                    // Stored as True or False, the form LoadControlSettings parses
                                    // with Convert.ToBoolean.
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != chkbox.Checked.ToString())
                                        drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = chkbox.Checked.ToString();
                                    ctrlSearched = true;
                                    break;
                                }
                            }
                            if (ctrlSearched == false)
                            {
                                DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                DataRow drSetting = dtSettings.NewRow();
                                drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = chkbox.Checked.ToString();
                                drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (chkbox.Tag != null)
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = chkbox.Tag.ToString();
                                else
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                dtSettings.Rows.Add(drSetting);
                                _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(drSettings);
                            break;
                        case _strComboBox:
                            ComboBox cboBox = (ComboBox)ctrls[cPath[cPath.Length - 1]];
                            ctrlSearched = false;
                            for (int i = 0; i < drSettings.Length; i++)
                            {
                                DataRow drSetting = drSettings[i];
                                if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                {
                                    // The index is stored, not the item text, so restoring only
                                    // fits if the items are in the same order when loading; -1 is
                                    // stored when nothing is selected.
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != cboBox.SelectedIndex.ToString())
                                        drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = cboBox.SelectedIndex.ToString();
                                    ctrlSearched = true;
                                    break;
                                }
                            }
                            if (ctrlSearched == false)
                            {
                                DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                DataRow drSetting = dtSettings.NewRow();
                                drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = cboBox.SelectedIndex.ToString();
                                drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (cboBox.Tag != null)
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = cboBox.Tag.ToString();
                                else
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                dtSettings.Rows.Add(drSetting);
                                _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(drSettings);
                            break;
                        case _strRadioButton:
                            RadioButton radBtn = (RadioButton)ctrls[cPath[cPath.Length - 1]];
                            ctrlSearched = false;
                            for (int i = 0; i < drSettings.Length; i++)
                            {
                                DataRow drSetting = drSettings[i];
                                // Each RadioButton is a leaf with its own path, so every button of
                                // a group gets its own True or False row.
                                if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                {
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != radBtn.Checked.ToString())
                                        drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = radBtn.Checked.ToString();
                                    ctrlSearched = true;
                                    break;
                                }
                            }
                            if (ctrlSearched == false)
                            {
                                DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                DataRow drSetting = dtSettings.NewRow();
                                drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = radBtn.Checked.ToString();
                                drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                if (radBtn.Tag != null)
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = radBtn.Tag.ToString();
                                else
                                    drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                dtSettings.Rows.Add(drSetting);
                                _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                            }
                            else
                                _dsSetting.Merge(drSettings);
                            break;
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Catches any NullReferenceException from the loop, for example from a path that
                // resolves to nothing, and logs it with the empty-DataSet text.
                LoggingService.Log(LogLevelEnum.Warn, "SaveControlSettings: DataSet ist leer! " + ex.Message);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Info, "SaveControlSettings: " + ex.Message);
            }

            // Runs even after a logged exception, so changes made before the failure are still
            // written; the Result from DBFunctions is returned to the caller as is.
            return _myDBFunctions.UpdateTable(_daAdapter, _dsSetting, _strTableSetting);
        }

        /// <summary>
        /// Same as the two-argument save, except that controls in lstNotSaving are skipped, so
        /// their existing rows keep the stored value and no row is created for them. The check is
        /// made against each leaf control, so listing a container does not exclude the controls
        /// inside it.
        /// </summary>
        public Result SaveControlSettings(int iSettingType, Control.ControlCollection controls, List<Control> lstNotSaving)
        {
            DataRow[] drSettings;
            
            drSettings = _myDBFunctions.GetDataRows(SettingSpalten.SetFormularnummer.ToString() + " = '" + iSettingType.ToString() + "'", _dsSetting, _strTableSetting);

            try
            {
                List<string> ctrlPathList = new List<string>();
                GetControlPaths(controls, ref ctrlPathList);
                foreach (string ctrlPath in ctrlPathList)
                {
                    string[] cPath = ctrlPath.Split('.');

                    Control.ControlCollection ctrls = controls;
                    for (int i = 0; i < cPath.Length - 1; i++)
                    {
                        ctrls = ctrls[cPath[i]].Controls;
                    }

                    // Contains compares control instances, so the list must hold the very controls
                    // of this form. A null lstNotSaving throws here on the first path and is
                    // logged as the NullReferenceException warning, so no control is stored,
                    // though UpdateTable still runs.
                    if(!lstNotSaving.Contains(ctrls[cPath[cPath.Length - 1]]))
                    { 
                        switch (ctrls[cPath[cPath.Length - 1]].GetType().Name)
                        {
                            case _strTextBox:
                                TextBox txBox = (TextBox)ctrls[cPath[cPath.Length - 1]];
                                bool ctrlSearched = false;
                                string    textVal = txBox.Text;
                                for (int i = 0; i < drSettings.Length; i++)
                                {
                                    DataRow drSetting = drSettings[i];
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                    {
                                        if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != textVal)
                                            drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = textVal;
                                        ctrlSearched = true;
                                        break;
                                    }
                                }
                                if (ctrlSearched == false)
                                {
                                    DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                    DataRow drSetting = dtSettings.NewRow();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                    drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = textVal;
                                    drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if(txBox.Tag != null)
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = txBox.Tag.ToString();
                                    else
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    dtSettings.Rows.Add(drSetting);
                                    _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(drSettings);
                                break;
                            case _strCheckBox:
                                CheckBox chkbox = (CheckBox)ctrls[cPath[cPath.Length - 1]];
                                ctrlSearched = false;
                                for (int i = 0; i < drSettings.Length; i++)
                                {
                                    DataRow drSetting = drSettings[i];
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                    {
                                        if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != chkbox.Checked.ToString())
                                            drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = chkbox.Checked.ToString();
                                        ctrlSearched = true;
                                        break;
                                    }
                                }
                                if (ctrlSearched == false)
                                {
                                    DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                    DataRow drSetting = dtSettings.NewRow();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                    drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = chkbox.Checked.ToString();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (chkbox.Tag != null)
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = chkbox.Tag.ToString();
                                    else
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    dtSettings.Rows.Add(drSetting);
                                    _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(drSettings);
                                break;
                            case _strComboBox:
                                ComboBox cboBox = (ComboBox)ctrls[cPath[cPath.Length - 1]];
                                ctrlSearched = false;
                                for (int i = 0; i < drSettings.Length; i++)
                                {
                                    DataRow drSetting = drSettings[i];
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                    {
                                        if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != cboBox.SelectedIndex.ToString())
                                            drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = cboBox.SelectedIndex.ToString();
                                        ctrlSearched = true;
                                        break;
                                    }
                                }
                                if (ctrlSearched == false)
                                {
                                    DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                    DataRow drSetting = dtSettings.NewRow();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                    drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = cboBox.SelectedIndex.ToString();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (cboBox.Tag != null)
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = cboBox.Tag.ToString();
                                    else
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    dtSettings.Rows.Add(drSetting);
                                    _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(drSettings);
                                break;
                            case _strRadioButton:
                                RadioButton radBtn = (RadioButton)ctrls[cPath[cPath.Length - 1]];
                                ctrlSearched = false;
                                for (int i = 0; i < drSettings.Length; i++)
                                {
                                    DataRow drSetting = drSettings[i];
                                    if (drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)].ToString().ToUpper() == ctrlPath.ToUpper())
                                    {
                                        if (drSetting[Convert.ToInt32(SettingSpalten.SetWert)].ToString() != radBtn.Checked.ToString())
                                            drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = radBtn.Checked.ToString();
                                        ctrlSearched = true;
                                        break;
                                    }
                                }
                                if (ctrlSearched == false)
                                {
                                    DataTable dtSettings = _dsSetting.Tables[_strTableSetting];
                                    DataRow drSetting = dtSettings.NewRow();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetSchluessel)] = ctrlPath;
                                    drSetting[Convert.ToInt32(SettingSpalten.SetWert)] = radBtn.Checked.ToString();
                                    drSetting[Convert.ToInt32(SettingSpalten.SetFormularnummer)] = iSettingType;
                                    if (radBtn.Tag != null)
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = radBtn.Tag.ToString();
                                    else
                                        drSetting[Convert.ToInt32(SettingSpalten.SetDatentyp)] = "";
                                    dtSettings.Rows.Add(drSetting);
                                    _dsSetting.Merge(dtSettings, true, MissingSchemaAction.AddWithKey);
                                }
                                else
                                    _dsSetting.Merge(drSettings);
                                break;
                        }
                    }
                }
            }
            catch (NullReferenceException ex)
            {
                // Reached by any NullReferenceException in the loop, including the null
                // lstNotSaving case, not only an empty DataSet.
                LoggingService.Log(LogLevelEnum.Warn, "SaveControlSettings: DataSet ist leer! " + ex.Message);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Info, "SaveControlSettings: " + ex.Message);
            }

            // As in the other overload, the update runs whether or not an exception was caught
            // above.
            return _myDBFunctions.UpdateTable(_daAdapter, _dsSetting, _strTableSetting);
        }

        /// <summary>
        /// Recursively collects dot paths of leaf controls only: a control with children is
        /// descended into but gets no path itself, while a container with no children counts as a
        /// leaf. Paths come out depth first in Controls order, which is the order saving processes
        /// them.
        /// </summary>
        private static void GetControlPaths(Control.ControlCollection controls, ref List<string> ctrlPaths)
        {
            foreach (Control ctrl in controls)
            {
                if(ctrl.HasChildren)
                {
                    GetControlPaths(ctrl.Controls, ref ctrlPaths);
                }
                else
                {
                    ctrlPaths.Add(GetLeafLevelPath(ctrl));
                }
            }
        }

        /// <summary>
        /// Builds the path by climbing Parent links and putting each name in front, stopping at the
        /// control that has no parent, whose name is left out. Example: form, panel1, txtName gives
        /// txtName, then panel1.txtName, then stops at the form and returns panel1.txtName, which
        /// matches a walk starting at the form's Controls.
        /// </summary>
        private static string GetLeafLevelPath(Control ctrl)
        {
            string strTempPath = null;

            for (Control currentControl = ctrl; currentControl.Parent != null; currentControl = currentControl.Parent)
            {
                // An empty Name adds no segment: for an unnamed leaf inside panel1 the path
                // becomes just panel1, so it resolves to the container instead.
                if (string.IsNullOrEmpty(strTempPath))
                {
                    strTempPath = currentControl.Name;
                }
                else
                {
                    strTempPath = currentControl.Name + '.' + strTempPath;
                }
            }

            // Null when ctrl itself has no parent.
            return strTempPath;
        }
    }
}
