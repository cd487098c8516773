/*
 * Loads a welding parameter catalogue from six XML tables next to the executing assembly, and
 * keeps raw object telegrams in step with readable parameter values. The constructor runs every
 * load step in a fixed order. The screen parameters need the root elements already loaded, and the
 * object types need the object entries that the parameter load creates. At run time, loadObject
 * stores a telegram and decodes each parameter that points into it. saveParam encodes a new value
 * back into the same bytes and marks that object changed, which dataChanged reports until a reset
 * or reload.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace ABB.Robotics.Processes.Ixdalin
{


    /// <summary>
    /// One parameter row from the screen table. objNo, pos and length locate its bytes in an object
    /// telegram, Factor scales between the raw integer and the shown number, and value holds the
    /// last decoded or saved text.
    /// </summary>
    public class WeldParamStruct : IEquatable<WeldParamStruct> {
        public String View;
        public String Name;
        public int Factor;
        public int DataType;
        public int Unit;
        public int VarLimit;
        public float MinValMFDC;
        public float MaxValMFDC;
        public float MinValAC;
        public float MaxValAC;
        public string screenStr;
        public int objNo;
        public int pos;
        public int length;
        public string value = string.Empty;

        /// <summary>
        /// Compares every field one by one and returns false at the first difference. Strings
        /// compare by content and floats by exact value.
        /// </summary>
        public bool Equals(WeldParamStruct other) {
            if (this.View != other.View) return false;
            if (this.Name != other.Name) return false;
            if (this.Factor != other.Factor) return false;
            if (this.DataType != other.DataType) return false;
            if (this.Unit != other.Unit) return false;
            if (this.VarLimit != other.VarLimit) return false;
            if (this.MinValMFDC != other.MinValMFDC) return false;
            if (this.MaxValMFDC != other.MaxValMFDC) return false;
            if (this.MinValAC != other.MinValAC) return false;
            if (this.MaxValAC != other.MaxValAC) return false;
            if (this.screenStr != other.screenStr) return false;
            if (this.objNo != other.objNo) return false;
            if (this.pos != other.pos) return false;
            if (this.length != other.length) return false;
            if (this.value != other.value) return false;

            return true;
        }
    }

    /// <summary>
    /// Load state and raw bytes of one numbered object. It starts unloaded, of general dependency,
    /// with a zero-length telegram until loadObject replaces it.
    /// </summary>
    public class ObjectInfo {
        public ObjectDataStatus status;
        public int Length;
        public byte[] telegram;
        public objectDependency ObjectType;
        public ObjectInfo() {
            status = ObjectDataStatus.unLoaded;
            Length = 0;
            ObjectType = objectDependency.general;
            telegram = new byte[Length];
        }
    }

	/// <summary>
	/// Carries the number of an object that has been loaded.
	/// </summary>
	public class LoadedObjEventArgs {
		public int obj;
		public LoadedObjEventArgs(int _obj) {
			this.obj = _obj;
		}
	}

    
    public class ParameterReader
    {
        /// <summary>
        /// Tree nodes keyed by symbolic name; only rows with Display 2 are kept.
        /// </summary>
        private IDictionary<string, rootParamStruct> _rootElements;
        /// <summary>
        /// Parameters keyed by name; duplicate names get a numeric suffix when loaded.
        /// </summary>
        private IDictionary<string, WeldParamStruct> _nodeParam;
        /// <summary>
        /// Drop-down list number mapped to its index-to-text entries.
        /// </summary>
        private IDictionary<int, Dictionary<int, string>> _drpListInfo;
        /// <summary>
        /// Timer type mapped to {max programs, max electrodes}.
        /// </summary>
        private IDictionary<string, int[]> _timerTypeInfo;
        /// <summary>
        /// One entry for every object number that some kept parameter references, plus any object
        /// added later by loadObject.
        /// </summary>
        private IDictionary<int, ObjectInfo> _ixdalinObjectInfo;
        /// <summary>
        /// Physical unit number mapped to its display text.
        /// </summary>
        private IDictionary<int, string> _unitTranslation;
        private string _resourceDirPath = string.Empty;
        private bool _mfMode=false;

        /// <summary>
        /// Size of the telegram header: a parameter's pos counts from the byte after it.
        /// </summary>
        public static int OFFSET = 4;
        public IDictionary<int, Dictionary<int, string>> DrpListInfo {
            get {
                return _drpListInfo;
            }
        }
        public IDictionary<string, rootParamStruct> rootElements {
            get {
                return _rootElements;
            }
        }

        public IDictionary<int, ObjectInfo> AllObjects {
            get {
                return _ixdalinObjectInfo;
            }
        }

        public IDictionary<string, WeldParamStruct> AllParameters {
            get {
                return _nodeParam;
            }
        }

        /// <summary>
        /// True as soon as any object is marked changed, which only saveParam does; loadObject and
        /// the reset methods clear the mark.
        /// </summary>
        public bool dataChanged {
            get {
                bool dataChanged = false;
                foreach (KeyValuePair<int, ObjectInfo> info in _ixdalinObjectInfo) {
                    if (info.Value.status == ObjectDataStatus.changed) {
                        dataChanged = true;
                        break;
                    }
                }
                return dataChanged;
            }
        }

        /// <summary>
        /// Write-only switch that chooses which text Unit returns for unit 1.
        /// </summary>
        public bool MFMode {
            set {
                this._mfMode = value;
            }
        }

        /// <summary>
        /// The resource path ends with a directory separator so the file names can be appended
        /// directly; all tables are read here, synchronously.
        /// </summary>
        public ParameterReader() {
            StringBuilder appPath = new StringBuilder();
            appPath.Append(Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location));
            appPath.Append(Path.DirectorySeparatorChar); //Adding separator to create directory path.
            this._resourceDirPath = appPath.ToString();
            backgroundLoad();
        }
        /// <summary>
        /// Any lookup failure, such as an unknown or null timer type, falls back to {255, 31}.
        /// </summary>
        public int[] NoProgAndElectrodes(string timerType) {
            try {
                return _timerTypeInfo[timerType];
            }
            catch {
                return new int[] { 255, 31 };
            }
        }
        /// <summary>
        /// Linear scan that returns a new dictionary of the nodes whose parentNode equals parent;
        /// an unknown parent yields an empty one.
        /// </summary>
        public Dictionary<string, rootParamStruct> getChildElements(string parent) {
            Dictionary<string, rootParamStruct> elements = new Dictionary<string, rootParamStruct>();
            foreach (KeyValuePair<string, rootParamStruct> child in _rootElements) {
                if (child.Value.parentNode == parent) {
                    elements.Add(child.Key, child.Value);
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name.
        /// </summary>
        public WeldParamStruct getParam(string name) {
            if (_nodeParam.ContainsKey(name)) {
                return _nodeParam[name];
            } else return null;
        }

        /// <summary>
        /// Marks only electrode-dependent objects unloaded; their telegrams and the parameters'
        /// cached values stay as they are.
        /// </summary>
        public void resetElectrodeData() {
            foreach (KeyValuePair<int, ObjectInfo> info in _ixdalinObjectInfo) {
                if (info.Value.ObjectType == objectDependency.electrodeDependent) {
                    info.Value.status = ObjectDataStatus.unLoaded;
                }
            }
        }

        /// <summary>
        /// Same as resetElectrodeData, for program-dependent objects.
        /// </summary>
        public void resetProgramData() {
            foreach (KeyValuePair<int, ObjectInfo> info in _ixdalinObjectInfo) {
                if (info.Value.ObjectType == objectDependency.programDependent) {
                    info.Value.status = ObjectDataStatus.unLoaded;
                }
            }
        }
        /// <summary>
        /// Marks every object unloaded whatever its dependency type, without touching telegram
        /// bytes.
        /// </summary>
        public void resetAllData() {
            foreach (KeyValuePair<int, ObjectInfo> info in _ixdalinObjectInfo) {
                    info.Value.status = ObjectDataStatus.unLoaded;
            }
        }

        /// <summary>
        /// Requires a known name (otherwise the indexer throws) and a telegram already loaded for
        /// the parameter's object, because the default one is empty.
        /// </summary>
        public void saveParam(string name, string value) {
            WeldParamStruct param = _nodeParam[name];
            // Parameters longer than 4 bytes are strings and are never written back here.
            if (param.length > 4) return;
            // An unchanged text leaves the telegram and status alone, so the object is not marked
            // changed.
            if (param.value == value) return;
            // Parsed with the current culture, matching the culture that loadObject uses when it
            // formats values.
            decimal dval = Decimal.Parse(value, CultureInfo.CurrentCulture);

            // Example: "12.5" with Factor 10 gives 125. Decimal.Round uses banker's rounding, so
            // 12.45 × 10 = 124.5 becomes 124.
            dval *= param.Factor;
            long ival = (long)Decimal.Round(dval);
            // GetBytes returns all 8 bytes in machine byte order; the loop copies only the first
            // length of them.
            byte[] helper = BitConverter.GetBytes(ival);

            int j = 0;
            // On a little-endian machine, 125 with length 2 writes 0x7D at pos+4 and 0x00 at
            // pos+5.
            for (int i = param.pos + OFFSET; i < param.pos + param.length + OFFSET; i++) {
                _ixdalinObjectInfo[param.objNo].telegram[i] = helper[j];
                j++;
            }
            param.value = value;
            _ixdalinObjectInfo[param.objNo].status = ObjectDataStatus.changed;
        }
        /// <summary>
        /// The first two bytes are a little-endian length, e.g. 0x10, 0x01 gives 16 + 256 = 272.
        /// Known objects have all their parameters decoded; an unknown number only gets a new
        /// entry.
        /// </summary>
        public void loadObject(int objId, byte[] data) {
            if (_ixdalinObjectInfo.ContainsKey(objId)) {
                _ixdalinObjectInfo[objId].Length = data[0] + (data[1] << 8);
                foreach (WeldParamStruct param in _nodeParam.Values) {
                    if (param.objNo == objId) {
                        int len = param.length; //length of data: 1, 2 or 4 byte; otherwise string
                        decimal value;
                        switch (len) {
                            case 1:
                                // One byte is read unsigned, 0..255.
                                value = data[param.pos + OFFSET];
                                value = value / param.Factor;
                                param.value = value.ToString();
                                break;
                            case 2:
                                // Two and four bytes are read as signed integers in machine byte
                                // order. Example: raw 125 with Factor 10 shows "12.5".
                                value = BitConverter.ToInt16(data, param.pos + OFFSET);
                                value = value / param.Factor;
                                param.value = value.ToString();
                                break;
                            case 4:
                                value = BitConverter.ToInt32(data, param.pos + OFFSET);
                                value = value / param.Factor;
                                param.value = value.ToString();
                                break;
                            // Any other length is treated as ASCII text of at most len bytes,
                            // ending at the first zero byte.
                            default:
                                byte[] strData = new byte[len];
                                int actualSize = 0;
                                for (int i = 0; i < strData.Length; i++) {
                                    if (data[param.pos + OFFSET + i] == 0)
                                        break;
                                    strData[i] = data[param.pos + OFFSET + i];
                                    actualSize++;
                                }

                                ASCIIEncoding enc = new ASCIIEncoding();
                                param.value = enc.GetString(strData, 0, actualSize);
                                break;
                        }
                    }
                }
            } else {
                _ixdalinObjectInfo.Add(objId, new ObjectInfo());
                _ixdalinObjectInfo[objId].Length = data[0] + (data[1] << 8);
            }

            // The caller's array itself is kept, so later saveParam calls write into that same
            // buffer.
            _ixdalinObjectInfo[objId].telegram = data;
            _ixdalinObjectInfo[objId].status = ObjectDataStatus.loaded;
        }
        /// <summary>
        /// Unit 1 is mapped to entry 18 in MF mode or 19 otherwise. A missing entry gives an empty
        /// string.
        /// </summary>
        public string Unit( int unit) {
			try { 
			    if (unit == 1) {
                    if (_mfMode) {
                        return _unitTranslation[18];
                    } else {
                        return _unitTranslation[19];
                    }
                } else {
                    return _unitTranslation[unit];
                }
			} catch {
				return "";
			}
        }
        #region load from xml
        /// <summary>
        /// Order matters: loadParameters filters on _rootElements, and loadObjectTypes only updates
        /// objects that loadParameters created.
        /// </summary>
        private void backgroundLoad() {
            loadRootElements();
            loadParameters();
            loadDrpLists();
            loadObjectTypes();
            loadTimerTypes();
            loadParamUnits();
        }
        /// <summary>
        /// Fields are collected as their elements are read. A row is committed when a node named
        /// TREEVIEW_ROW is met after a NodeSymName. Any exception ends the file read and keeps the
        /// rows added so far.
        /// </summary>
        private void loadRootElements() {
            _rootElements = new Dictionary<string, rootParamStruct>();
            rootParamStruct tableRow = new rootParamStruct();
            string nodeSymName = "";
            XmlTextReader reader = null;
            try {
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + TREEVIEW_FILE));
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.Name) {
                        case NODE_SYMNAME:
                            nodeSymName = reader.ReadString();
                            break;
                        case NODE_NAME:
                            tableRow.nodeName = reader.ReadString();
                            break;
                        case DISPLAY:
                            try {
                                tableRow.Display = int.Parse(reader.ReadString());
                            } catch {
                                tableRow.Display = 0;
                            }
                            break;
                        case NODE_READONNLY:
                            string flag = reader.ReadString();
                            // Only the exact text "1" counts as read-only.
                            tableRow.readOnly = (flag == "1") ? true : false;
                            break;
                        case NODE_VALUE:
                            tableRow.parentNode = reader.ReadString();
                            break;
                    }
                    if (nodeSymName != "" && reader.Name == TREEVIEW_ROW) {
                        // The first row for a symbolic name wins.
                        if (tableRow.Display == 2 && !_rootElements.ContainsKey(nodeSymName)) {
                            _rootElements.Add(nodeSymName, tableRow);
                        }
                        nodeSymName = "";
                        tableRow = new rootParamStruct();
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }

        }
        /// <summary>
        /// Same row scheme as loadRootElements. Each field parse has its own try, so one bad value
        /// only leaves that field at its default. For example, Factor stays 0 and DataType becomes
        /// 0, which drops the row.
        /// </summary>
        private void loadParameters() {
            _nodeParam = new Dictionary<string, WeldParamStruct>();
            _ixdalinObjectInfo = new Dictionary<int, ObjectInfo>();

            XmlTextReader reader = null;
            try{
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + SCREENPAR_FILE));
                reader.XmlResolver = null;
                string nameStr = "";
                WeldParamStruct tableRow = new WeldParamStruct();
                while (reader.Read()) {
                    try {
                        switch (reader.Name) {
                        case SMNAME:
                            nameStr = reader.ReadString();
                            tableRow.Name = nameStr;
                            break;
						case scrNAME:
							tableRow.screenStr = reader.ReadString();
							break;
                        case DATA_TYPE:
                            try {
                                tableRow.DataType = int.Parse(reader.ReadString());
                            } catch {
                                tableRow.DataType = 0;
                            }
                            break;
                        case FACTOR:
                            try {
                                tableRow.Factor = int.Parse(reader.ReadString());
                            } catch {
                            }
                            break;
                        case UNIT:
                            tableRow.Unit = int.Parse(reader.ReadString());
                            break;
                        case VVAR_LIMIT:
                            tableRow.VarLimit = int.Parse(reader.ReadString());
                            break;
                        case MINVAL_MF:
                            tableRow.MinValMFDC = float.Parse(reader.ReadString());
                            break;
                        case MAXVAL_MF:
                            tableRow.MaxValMFDC = float.Parse(reader.ReadString());
                            break;
                        case MINVAL_AC:
                            tableRow.MinValAC = float.Parse(reader.ReadString());
                            break;
                        case MAXVAL_AC:
                            tableRow.MaxValAC = float.Parse(reader.ReadString());
                            break;
                        case OBJ:
                            tableRow.objNo = int.Parse(reader.ReadString());
                            break;
                        case POS:
                            tableRow.pos = int.Parse(reader.ReadString());
                            break;
                        case LENGTH:
                            tableRow.length = int.Parse(reader.ReadString());
                            break;
                        }
                    } catch (Exception e) {
                        e.ToString();
                    }
                    if (nameStr != "" && reader.Name == SCREENPAR_ROW) {
                        // Rows are dropped if they name no screen, their screen is not a root
                        // element or DataType is 0 or unparsable.
                        if (tableRow.screenStr != null && _rootElements.ContainsKey(tableRow.screenStr) && tableRow.DataType!=0) {
                            // Each kept parameter makes sure an ObjectInfo exists for its object
                            // number.
                            if (!_ixdalinObjectInfo.ContainsKey(tableRow.objNo)) {
                                _ixdalinObjectInfo.Add(tableRow.objNo, new ObjectInfo());
                            }
                            if (!_nodeParam.ContainsKey(nameStr)) {
                                _nodeParam.Add(nameStr, tableRow);
                            } else {
                                int i;
                                // Finds the first free suffix. If "Current" and "Current_1" are
                                // taken, the row is stored as "Current_2"; once _99 is also taken,
                                // the row is dropped.
                                for (i = 1;_nodeParam.ContainsKey(nameStr + "_" + i.ToString()) && i<100; i++) { }
                                if(i<100) _nodeParam.Add(nameStr + "_" + i.ToString(), tableRow);
                            }
                        }
                        nameStr = "";
                        tableRow = new WeldParamStruct();
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }
        }
        /// <summary>
        /// Each committed row gets its own fresh two-element array, so entries never share storage.
        /// </summary>
        private void loadTimerTypes() {
            _timerTypeInfo = new Dictionary<string, int[]>();
            string timerType="";
            int[] progAndElectrodes = new int[2];
            XmlTextReader reader = null;
            try {
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + TIMERTYPE_FILE));
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.Name) {
                        case TIMER_TYPE:
                            timerType = reader.ReadString();
                            break;
                        case MAX_PRG:
                            progAndElectrodes[0] = int.Parse(reader.ReadString());
                            break;
                        case MAX_ELECTRODE:
                            progAndElectrodes[1] = int.Parse(reader.ReadString());
                            break;
                    }
                    if (timerType != "" && reader.Name == TIMERTYPE_ROW) {
                        if (!_timerTypeInfo.ContainsKey(timerType)) {
                            _timerTypeInfo.Add(timerType, progAndElectrodes);
                        }
                        timerType = "";
                        progAndElectrodes = new int[2];
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }
        }

        /// <summary>
        /// Sets the dependency type only for object numbers already created by loadParameters. Rows
        /// with object number 0 are never committed.
        /// </summary>
        private void loadObjectTypes() {
            XmlTextReader reader = null;
            int obj = 0;
            int type = 0;

            try{
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + OBJNR_FILE));
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.Name) {
                        case OBJ_NR:
                            obj = int.Parse(reader.ReadString());
                            break;
                        case OBJ_TYPE:
                            type = int.Parse(reader.ReadString());
                            break;
                    }
                    if (obj != 0 && reader.Name == OBJNR_ROW) {
                        if (_ixdalinObjectInfo.ContainsKey(obj)) {
                            // The integer is cast straight to objectDependency without a range
                            // check.
                            _ixdalinObjectInfo[obj].ObjectType = (objectDependency)type;
                        }
                        obj = 0;
                        type = 0;
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }

        }
        /// <summary>
        /// -1 marks "no unit read yet" for the current row; duplicate unit numbers keep the first
        /// text.
        /// </summary>
        private void loadParamUnits() {
            _unitTranslation = new Dictionary<int, string>();
            XmlTextReader reader = null;
            int unit = -1;
            string translation = "";
            try{
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + PHYSUNIT_FILE));
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.Name) {
                        case PHYS_UNIT:
                            unit = int.Parse(reader.ReadString());
                            break;
                        case PHYS_UNIT_TXT:
                            translation = reader.ReadString();
                            break;
                    }
                    if (unit != -1 && reader.Name == PHYSUNIT_ROW) {
                        if (!_unitTranslation.ContainsKey(unit)) {
                            _unitTranslation.Add(unit, translation);
                        }
                        unit = -1;
                        translation = "";
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }
        }
        /// <summary>
        /// Groups rows by list number into nested dictionaries. List number 0 marks an incomplete
        /// row. A repeated index inside a list keeps its first text.
        /// </summary>
        private void loadDrpLists() {
            _drpListInfo = new Dictionary<int, Dictionary<int, string>>();
            XmlTextReader reader = null;
            int cboNr = 0;
            int cboIdx=0;
            string cboTxt="";
            Dictionary<int, string> cboContainer=null;
            try {
                reader = new XmlTextReader(new StreamReader(this._resourceDirPath + COMBO_FILE));
                reader.XmlResolver = null;
                while (reader.Read()) {
                    switch (reader.Name) {
                        case CBO_NR:
                            cboNr = int.Parse(reader.ReadString());
                            break;
                        case CBO_IDX:
                            cboIdx = int.Parse(reader.ReadString());
                            break;
                        case CBO_TXT:
                            cboTxt = reader.ReadString();
                            break;
                    }
                    if (cboNr != 0 && reader.Name == COMBO_ROW) {
                        if (_drpListInfo.ContainsKey(cboNr)) {
                            if (!(_drpListInfo[cboNr].ContainsKey(cboIdx))) {
                                _drpListInfo[cboNr].Add(cboIdx,cboTxt);
                            }
                        }else{
                            cboContainer = new Dictionary<int,string>();
                            cboContainer.Add(cboIdx, cboTxt);
                            _drpListInfo.Add(cboNr, cboContainer);
                        }
                        cboNr = 0;
                        cboIdx = 0;
                        cboTxt="";
                        cboContainer = null;
                    }
                }
            } catch (Exception e) {
                e.ToString();
            } finally {
                if (reader != null) reader.Close();
                reader = null;
            }


        }
        #endregion

        #region xml strings
        //0.)
        #region | tabTreeView_export.xml | RootElement strings
        private const String TREEVIEW_FILE = "tabTreeView_export.xml";
        /// <summary>
        /// Row element names: meeting one of these after the row's key has been read commits the
        /// collected fields.
        /// </summary>
        private const String TREEVIEW_ROW = "tabTreeView_export";
        private const String NODE_NAME = "NodeName";
        private const String NODE_SYMNAME = "NodeSymName";
        private const String DISPLAY = "Display";
        private const String NODE_READONNLY = "ReadOnly";
        private const String NODE_VALUE = "Node";
        #endregion
        //1.)
        #region | tabScreenPar_export.xml | parameter strings
        private const String SCREENPAR_FILE = "tabScreenPar_export.xml";
        private const String SCREENPAR_ROW = "tabScreenPar_export";
        private const String UNIT = "Unit";

        private const String FACTOR = "Factor";
        private const String SMNAME = "NameStr";
        private const String VVAR_LIMIT = "VarLimit";
        private const String MINVAL_MF = "MinValMF";
        private const String MAXVAL_MF = "MaxValMF";
        private const String MINVAL_AC = "MinValAC";
        private const String MAXVAL_AC = "MaxValAC";
        private const String DATA_TYPE = "DataType";
        private const String OBJ = "Obj";
        private const String POS = "Pos";
        private const String scrNAME = "ScreenStr";
        private const String LENGTH = "Length";
        #endregion
        //2.)
        #region | tabTimerType_export.xml | timerType string
        private const String TIMERTYPE_FILE = "tabTimerType_export.xml";
        private const String TIMERTYPE_ROW = "tabTimerType_export";
        private const String TIMER_TYPE = "SoftwareType";
        private const String MAX_PRG = "MaxPrg";
        private const String MAX_ELECTRODE = "MaxElek";
        #endregion
        //3.)
        #region | tabObjNr_export.xml | objectnumber string
        private const String OBJNR_FILE = "tabObjNr_export.xml";
        private const String OBJNR_ROW = "tabObjNr_export";
        private const String OBJ_NR = "ObjNr";
        private const String OBJ_TYPE = "ObjType";
        #endregion
        //4.)
        #region | tabPhysUnit_export.xml | params phisical unit string
        private const String PHYSUNIT_FILE = "tabPhysUnit_export.xml";
        private const String PHYSUNIT_ROW = "tabPhysUnit_export";
        private const String PHYS_UNIT = "physUnit";
        private const String PHYS_UNIT_TXT = "physUnitTxt";
        #endregion
        //5.)
        #region | tabCombo_export.xml | dropdown lists content string
        private const String COMBO_FILE = "tabCombo_export.xml";
        private const String COMBO_ROW = "tabCombo_export";
        private const String CBO_NR = "cboNr";
        private const String CBO_IDX = "cboIdx";
        private const String CBO_TXT = "cboTxt";
        #endregion
        #endregion
    }

}
