using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;

namespace MkMachine
{
    public class LabelClass : INotifyPropertyChanged
    {
        //------------------------ Enumerations -----------------------

        /// <summary>
        /// Enumeration to indicate the type of value.
        /// </summary>
        public enum LabelValueDataTypes
        {
            /// <summary>boolean - generates #define SYMBOL_NAME or no #define</summary>
            Bool,
            /// <summary>on/off - generates #define SYMBOL_NAME 1 or #define SYMBOL_NAME 0</summary>
            OnOff,
            /// <summary>integer</summary>
            Int,
            /// <summary>floating point</summary>
            Flt,
            /// <summary>one of enumerated strings</summary>
            OneOf,
            /// <summary>free-form string, between double-quotes, no newlines - generates a C++ constant, const char PROD_NAME[] = "MK70F120M_IVMM";</summary>
            Str,
            /// <summary>a C++ identifier, no double-quotes</summary>
            Def,
        }
        /// <summary>
        /// Enumeration to indicate the filtering state.
        /// </summary>
        public enum LabelPropsTypes
        {
            /// <summary>variable applies to all targets and all releases</summary>
            FullProps = 0,
            /// <summary>variable applies to a single target and all releases</summary>
            TargetProps = 1,
            /// <summary>variable applies to all targets and a single release</summary>
            BuildProps = 2,
            /// <summary>variable applies to a single target and a single release</summary>
            SingleProp = 3,
        }

        //---------------------------- Fields ----------------------------

        private string name;
        private LabelValueDataTypes labelType;
        private string defaultValue;
        private string[] optionalValues;
        private string sectionName;
        private int projectIndex;
        private bool defineFlag;
        private string[] comments;
        private LabelValueSets labelValueSets;
        private int posY;
        private LabelPropsTypes propsType;
        private bool baseChangedFlag;

        //---------------------------- Data ----------------------------

        /// <summary>
        /// DataGrid Label column: name of this variable
        /// </summary>
        public string DG_Name
        {
            get { return name; }
        }
        /// <summary>
        /// DataGrid Value column: value of this variable in the currently filtered state.
        /// </summary>
        public string DG_Value
        {
            get
            {
                int projectIndex = MyGlobals.ProjectFilterIndex;
                int targetIndex = MyGlobals.TargetFilterIndex;
                int buildIndex = MyGlobals.BuildFilterIndex;
                string val;
                // Target is passed as x (column) and build as y (row), matching the indexer order.
                // If any filter index is negative, the getter returns an empty string.
                if (projectIndex >= 0 && targetIndex >= 0 && buildIndex >= 0)
                    val = Props[LabelValueSetIds.Current, targetIndex, buildIndex];
                else
                    val = string.Empty;
                return val;
            }
            set
            {
                int projectIndex = MyGlobals.ProjectFilterIndex;
                int targetIndex = MyGlobals.TargetFilterIndex;
                int buildIndex = MyGlobals.BuildFilterIndex;
                // If any filter index is negative, the assigned value is dropped and no change is
                // reported.
                if (projectIndex >= 0 && targetIndex >= 0 && buildIndex >= 0)
                {
                    Props[LabelValueSetIds.Current, targetIndex, buildIndex] = value;

                    // report that value has changed
                    OnPropertyChanged("DG_Value");
                }
            }
        }
        /// <summary>
        /// DataGrid Define column: define flag of this variable
        /// </summary>
        public bool DG_DefineFlag
        {
            get { return defineFlag; }
            set { defineFlag = value; }
        }
        /// <summary>
        /// DataGrid Comment column: comment to be displayed in the currently filtered state.
        /// </summary>
        public string DG_Comment
        {
            get
            {
                int projectIndex = MyGlobals.ProjectFilterIndex;
                int targetIndex = MyGlobals.TargetFilterIndex;
                int buildIndex = MyGlobals.BuildFilterIndex;
                string val = (projectIndex >= 0 && targetIndex >= 0 && buildIndex >= 0) ? Props[LabelValueSetIds.Current, targetIndex, buildIndex] : string.Empty;
                string com = string.Empty;
                if (projectIndex >= 0 && targetIndex >= 0 && buildIndex >= 0)
                {
                    if (Comments != null)
                    {
                        switch (LabelType)
                        {
                            case LabelValueDataTypes.OnOff:
                            case LabelValueDataTypes.Bool:
                            case LabelValueDataTypes.OneOf:
                                // use the currently selected optional string as an index to the right comment string
                                int index = Math.Max(Array.IndexOf(OptionalValues, val), 0);
                                com = Comments[index];
                                break;
                            default:
                                // use the first comment
                                com = Comments[0];
                                break;
                        }
                    }
                    else
                    {
                        com = string.Empty;
                    }
                }
                return com;
            }
        }
        /// <summary>
        /// DataGrid Section column: section name of this variable
        /// </summary>
        public string DG_SectionName
        {
            get { return sectionName; }
        }

        public int DG_Y
        {
            get { return posY; }
        }

        //---------------------------- Members ----------------------------

        /// <summary>
        /// Name of variable, a valid C++ symbol.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Section name of variable, i.e. which tab it belongs to (Hardware, etc.)
        /// </summary>
        public string SectionName
        {
            get { return sectionName; }
            set { sectionName = value; }
        }
        /// <summary>
        /// Which position the variable appears in in the DataGrid
        /// </summary>
        public int Y
        {
            get { return posY; }
            set { posY = value; }
        }
        /// <summary>
        /// Whether to generate a #define SYMBOLNAME in mk_globals.h if saying Yes.
        /// </summary>
        public bool DefineFlag
        {
            get { return defineFlag; }
            set { defineFlag = value; }
        }
        /// <summary>
        /// Comment to write in mk_globals.h if label has a non-empty value.
        /// </summary>
        public string[] Comments
        {
            get { return comments; }
            set { comments = value; }
        }
        /// <summary>
        /// Index of the project (in the MyGlobals.MachineName container, not in the DataGrid) indicating where the Label values are to be pulled in.
        /// </summary>
        public int ProjectIndex
        {
            get { return projectIndex; }
            set { projectIndex = value; }
        }
        /// <summary>
        /// Type of Label (e.g. LabelValueDataTypes.OnOff: boolean)
        /// </summary>
        public LabelValueDataTypes LabelType
        {
            get { return labelType; }
            set { labelType = value; }
        }
        /// <summary>
        /// Default value of the Label.
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        /// <summary>
        /// Set of strings that a variable can be set to (used when LabelType == LabelValueDataTypes.OneOf)
        /// </summary>
        public string[] OptionalValues
        {
            get { return optionalValues; }
            set { optionalValues = value; }
        }
        /// <summary>
        /// Number of optional values defined for this variable (only used if LabelType == LabelValueDataTypes.OneOf). 
        /// </summary>
        public int NumOptionalValues
        {
            // This requires OptionalValues to be set; AddLabel always assigns it, even as an empty
            // array.
            get { return optionalValues.Length; }
        }
        /// <summary>
        /// Container for all the values for all the targets and builds (#ifdef...#elif[n]...#endif) for this one variable in the primary, secondary, and current filter states.
        /// </summary>
        public LabelValueSets Props
        {
            get { return labelValueSets; }
            set { labelValueSets = value; }
        }
        /// <summary>
        /// Current width of the Props container (along X).
        /// </summary>
        public int PropsWidth
        {
            get { return labelValueSets.Width; }
        }
        /// <summary>
        /// Cuurrent height of the Props container (along Y).
        /// </summary>
        public int PropsHeight
        {
            get { return labelValueSets.Height; }
        }
        /// <summary>
        /// Current filtering state of the Props container.
        /// </summary>
        public LabelPropsTypes PropsType
        {
            get { return propsType; }
            set { propsType = value; }
        }
        public bool BaseChangedFlag
        {
            get { return baseChangedFlag; }
            set { baseChangedFlag = value; }
        }

        //---------------------------- Protocol ----------------------------

        public SolidColorBrush DG_ValueBackgroundColour(int x, int y)
        {
            // The mask is 0 to 3 with bit 0 for a changed base and bit 1 for an unsaved edit. Each
            // value picks one brush, and anything else falls back to MyBrush0.
            switch (Props.ModificationMask(x, y, baseChangedFlag))
            {
                case 0:
                default:
                    return MyGlobals.MyBrush0;
                case 1:
                    return MyGlobals.MyBrush1;
                case 2:
                    return MyGlobals.MyBrush2;
                case 3:
                    return MyGlobals.MyBrush3;
            }
        }
        /// <summary>
        /// If you enter a string that is not the same as one of the optional values accepted for this
        /// Label, this function will return false. Otherwise, it will return true.
        /// </summary>
        /// <param name="val">new value to check against acceptable values</param>
        /// <returns></returns>
        public bool ValidateNewLabelValue(string val)
        {
            bool result = false;
            // A type not listed below leaves result false, so the value is rejected.
            switch (LabelType)
            {
                case LabelValueDataTypes.OneOf:
                case LabelValueDataTypes.Bool:
                case LabelValueDataTypes.OnOff:
                    result = MyUtils.IsValidIdentifier(val);
                    if (result == true)
                    {
                        // Choice values must be valid identifiers and also match an option
                        // exactly, with case-sensitive comparison.
                        result = Array.IndexOf(OptionalValues, val) >= 0;
                    }
                    break;

                case LabelValueDataTypes.Int:
                    result = MyUtils.IsValidInt(val);
                    break;

                case LabelValueDataTypes.Flt:
                    result = MyUtils.IsValidFloat(val);
                    break;

                case LabelValueDataTypes.Def:
                    result = MyUtils.IsValidIdentifier(val);
                    break;

                case LabelValueDataTypes.Str:
                    result = MyUtils.IsValidString(val);
                    break;
            }

            return result;
        }

        /// <summary>
        /// When one of our members changes, call this to let interested code know.
        /// </summary>
        /// <param name="property">name of member that changed</param>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        /// <summary>
        /// Implement this interface so that class can announce its changes to the outside world.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //---------------------------- Nested Classes ----------------------------
        
        /// <summary>
        /// This class handles all of the label values to the Manager. It is an n x m array of LabelValue's,
        /// alias:
        /// 
        ///       X[TargetArmv7]   X[TargetCortex]
        /// Y[BuildProduction]  0      0
        ///                     1      1
        ///                     2      2
        ///                     3      3
        /// Y[BuildBootLoader]  0      0
        ///                     1      1
        ///                     2      2
        ///                     3      3
        /// Currently there are 3 copies of LabelValue in the entire application:
        /// Primary - set if modified, cleared when saving project
        /// Secondary - set if modified, cleared when save button is clicked
        /// Current - set if modified, cleared when current filter loads in labels
        /// </summary>
        public class LabelValueSets
        {
            //------------------------ Constructors ----------------------
            public LabelValueSets(int width, int height)
            {
                // There is one set per LabelValueSetIds member, and the indexers cast the id
                // straight to an array index. The enum values must therefore run from 0 to
                // numProps - 1.
                int numProps = Enum.GetValues(typeof(LabelValueSetIds)).Length;
                labelValueSets = new LabelValueSet[numProps];

                for (int s = 0; s < numProps; s++)
                {
                    labelValueSets[s] = new LabelValueSet(width, height);
                }
            }

            //---------------------------- Data ----------------------------

            /// <summary>
            /// Current width of LabelValueSets container.
            /// </summary>
            public int Width
            {
                // All sets are built with the same width and height, so set 0 stands for all of
                // them.
                get { return labelValueSets[0].Width; }
            }
            /// <summary>
            /// Current height of LabelValueSets containter.
            /// </summary>
            public int Height
            {
                get { return labelValueSets[0].Height; }
            }

            // labelValueSets[0] = Primary
            // labelValueSets[1] = Secondary
            // labelValueSets[2] = Current
            private LabelValueSet[] labelValueSets;

            //----------------------------- Acces functions -----------------------------
             
            public LabelValueSet this[LabelValueSetIds setId]
            {
                get { return labelValueSets[(int)setId]; }
                set { labelValueSets[(int)setId] = value; }
            }

            // Get or set a row
            public LabelValueRow this[LabelValueSetIds setId, int y]
            {
                get { return labelValueSets[(int)setId][y]; }
                set { labelValueSets[(int)setId][y] = value; }
            }

            // Get or set a specific LabelValue
            public string this[LabelValueSetIds setId, int x, int y]
            {
                // The indexer takes (x, y) but stores by row first: x is the column (target) and y
                // is the row (build).
                get { return labelValueSets[(int)setId][y][x]; }
                set { labelValueSets[(int)setId][y][x] = value; }
            }

            //---------------------------- Protocol ----------------------------

            public void SetAll(LabelValueSetIds dstSetId, string data, int maskX, int maskY)
            {
                // Bit y of maskY selects row y and bit x of maskX selects column x; a mask of -1
                // has every bit set and selects every cell. For example, maskX = 5 (binary 101)
                // with maskY = 2 (binary 10) writes columns 0 and 2 of row 1 only. C# uses only
                // the low five bits of a shift count, so 1 << 32 equals 1 and index 32 shares bit
                // 0 with index 0.
                for (int y = 0; y < Height; y++)
                    if ((maskY & (1 << y)) != 0)
                        for (int x = 0; x < Width; x++)
                            if ((maskX & (1 << x)) != 0)
                                labelValueSets[(int)dstSetId][y][x] = data;
            }

            public void CopyAll(LabelValueSetIds dstSetId, LabelValueSetIds srcSetId)
            {
                // The copy goes cell by cell through the row indexer, so the row objects and their
                // bindings stay in place and each changed cell raises its own notification.
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        labelValueSets[(int)dstSetId][y][x] = labelValueSets[(int)srcSetId][y][x];
            }

            /// <summary>
            /// This compares the two sets with string equality and stops at the first differing
            /// cell.
            /// </summary>
            public bool IsDirty(LabelValueSetIds dstSetId, LabelValueSetIds srcSetId)
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        if (labelValueSets[(int)dstSetId][y][x] != labelValueSets[(int)srcSetId][y][x])
                            return true;
                return false;
            }

            // This method will return an integer representing the following:
            // 0 = neither the base value nor the current value has changed,
            // 1 = the base value has changed, the current value hasn't.
            // 2 = the current value differs from the secondary value, the base value hasn't changed.
            // 3 = both have changed.
            public int ModificationMask(int x, int y, bool baseChangedFlag)
            {
                int mask = 0;
                if (baseChangedFlag)
                    mask |= 1;
                // Index 2 is Current and index 1 is Secondary, per the layout noted at the field.
                // Only bit 1 depends on the cell; bit 0 comes from the caller's flag and is the
                // same for every cell of the label.
                if (labelValueSets[2][y][x] != labelValueSets[1][y][x])
                    mask |= 2;
                return mask;
            }
        }// end of LabelValueSets class

        /// <summary>
        /// Holds one transposed row of the LabelValueSets container. For example: [y][x], [y][0] [y][1] [y][2] [y][3]
        /// </summary>
        public class LabelValueSet
        {
            //------------------------ Constructors ----------------------
            public LabelValueSet(int width, int height)
            {
                labelValueRows = new LabelValueRow[height];

                for (int y = 0; y < height; y++)
                {
                    labelValueRows[y] = new LabelValueRow(width, y);
                }
            }

            //---------------------------- Data ----------------------------

            public int Width
            {
                // This reads row 0, so a set needs a height of at least one.
                get { return labelValueRows[0].Width; }
            }

            public int Height
            {
                get { return labelValueRows.Length; }
            }

            //---------------------------- Members ----------------------------

            /// <summary>
            /// Reference to an array of row objects.
            /// </summary>
            private LabelValueRow[] labelValueRows;

            //---------------------------- Protocol ----------------------------

            public LabelValueRow this[int y]
            {
                get { return labelValueRows[y]; }
                set { labelValueRows[y] = value; }
            }

            public string this[int x, int y]
            {
                get { return labelValueRows[y][x]; }
                set { labelValueRows[y][x] = value; }
            }
        }// end of LabelValueSet

        /// <summary>
        /// Holds a single row of LabelValue's. For example: [y][0] [y][1] [y][2] [y][3]
        /// </summary>
        public class LabelValueRow : INotifyPropertyChanged
        {
            /// <summary>
            /// Constructor, which just initializes the member labelValues and rowY
            /// </summary>
            /// <param name="width">number of LabelValue's in this row (same as number of columns of the datagrid)</param>
            /// <param name="y">row number, used when LabelValue's of this row change.</param>
            public LabelValueRow(int width, int y)
            {
                labelValues = new LabelValue[width];
                for (int col = 0; col < width; col++)
                {
                    // Every cell is given a LabelValue, even a null string gets one, so the string
                    // conversion in the getter never sees a null reference.
                    labelValues[col] = (LabelValue)string.Empty;
                }

                rowY = y;
            }

            /// <summary>
            /// Reference to an array of LabelValues.
            /// </summary>
            private LabelValue[] labelValues;
            /// <summary>
            /// Row number within the labelValueSets container.
            /// </summary>
            private int rowY;

            /// <summary>
            /// Notify the outside world that one of the LabelValues in the table has changed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            public int Width
            {
                get { return labelValues.Length; }
            }

            public string BuildConfigName
            {
                // rowY indexes MyGlobals.BuildNames, so it must stay below that array's length.
                get { return MyGlobals.BuildNames[rowY]; }
            }

            public int RowY
            {
                get { return rowY; }
                set { rowY = value; }
            }

            /// <summary>
            /// Indexer into an array of LabelValues for get and set.
            /// </summary>
            /// <param name="x">Column number, which is the LabelValue index within the labelValues member</param>
            /// <returns>references to the LabelValue class</returns>
            public string this[int x]
            {
                get
                {
                    return (string)labelValues[x];
                }
                // Writing an equal string returns early, so re-applying the same value raises no
                // change notification.
                set
                {
                    // nothing to do if writing the same value
                    if ((string)(labelValues[x]) == value)
                        return;

                    // The string is wrapped in a new LabelValue, which replaces the previous
                    // object in that cell.
                    labelValues[x] = value;
                    // "Item[]" is the property name WPF bindings use for indexer changes, so cells
                    // bound through the row's indexer refresh.
                    OnPropertyChanged("Item[]");
                }
            }

            /// <summary>
            /// When one of our members changes, call this to let interested code know.
            /// </summary>
            /// <param name="property">name of member that changed</param>
            protected void OnPropertyChanged(string property)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(property));
                }
            }
        }

        /// <summary>
        /// Holds a single label value string.
        /// </summary>
        public class LabelValue : INotifyPropertyChanged
        {
            //------------------------ Constructors ----------------------

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="value">string to store in this LabelValue</param>
            public LabelValue(string value)
            {
                theValue = value;
                OnPropertyChanged("LabelValue");
            }

            //---------------------------- Data ----------------------------

            /// <summary>
            /// The string stored in this LabelValue.
            /// </summary>
            private string theValue;

            public static implicit operator LabelValue(String rhs)
            {
                LabelValue lhs = new LabelValue(rhs);
                return lhs;
            }

            public static implicit operator string(LabelValue rhs)
            {
                // A null LabelValue throws here; rows never hold one because every cell is filled
                // at construction.
                return rhs.theValue;
            }

            protected void OnPropertyChanged(string property)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(property));
                }
            }
            /// <summary>
            /// Implement this interface so that class can announce its changes to the outside world.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// This object is the overall manager for the Labels DataGrid.
        /// </summary>
        public class LabelManagerClass
        {
            /// <summary>
            /// Collection of all of the LabelStorages in the project.
            /// </summary>
            public ObservableCollection<LabelClass> LabelCollection
            {
                get { return labelCollection; }
                set { labelCollection = value; }
            }
            /// <summary>
            /// Contains all of the labels to be displayed in the DataGrid.
            /// </summary>
            private ObservableCollection<LabelClass> labelCollection = new ObservableCollection<LabelClass>();

            //---------------------------- Protocol ----------------------------

            public void AddLabel(string name, LabelValueDataTypes type, string value, int projectInd, int sectionInd, string[] options, bool defineFlag, int targetMask, int buildMask)
            {
                LabelClass label = FindName(name);

                if (label == null)// New label
                {
                    label = new LabelClass();
                    label.Props = new LabelValueSets(Window1.PropsW, Window1.PropsH);
                    label.Name = name;
                    label.LabelType = type;
                    label.DefaultValue = value;
                    label.DefineFlag = defineFlag;

                    // options must not be null; an empty array counts as one empty option, as the
                    // template gives Int, Flt, Str and Def labels. The array is copied, so later
                    // changes to the caller's array do not reach the label.
                    if (options.Length == 0)
                        options = new string[] { string.Empty };
                    int numOptions = options.Length;
                    label.OptionalValues = new string[numOptions];
                    options.CopyTo(label.OptionalValues, 0);

                    // There is one placeholder comment per option, so DG_Comment's option index
                    // always has a matching entry, and the first comment always exists.
                    label.Comments = new string[numOptions];
                    for (int i = 0; i < numOptions; i++)
                        label.Comments[i] = "** ADD COMMENT IN TEMPLATE FILE FOR " + name + " **";

                    label.SectionName = MyGlobals.SectionNames[sectionInd];

                    label.ProjectIndex = projectInd;
                    label.PropsType = LabelPropsTypes.FullProps;
                    // Primary and Secondary start equal in every cell, so a new label does not
                    // count as dirty. Current keeps the empty strings from construction until it
                    // is loaded.
                    label.Props.SetAll(LabelValueSetIds.Primary, value, -1, -1);
                    label.Props.SetAll(LabelValueSetIds.Secondary, value, -1, -1);
                    // Y is the label's position in labelCollection, taken before the Add, so the
                    // first label gets 0.
                    label.Y = labelCollection.Count;
                    label.BaseChangedFlag = false;

                    labelCollection.Add(label);
                }
                else// Already exists
                {
                    /* Only update saved and save values if redefined value is valid */
                    bool redefinitionIsValid = true;

                    // Only OneOf redefinitions are checked against the options. The type, options,
                    // define flag and comments of the first definition are kept, whatever this
                    // call passes.
                    if (label.LabelType == LabelValueDataTypes.OneOf)
                        redefinitionIsValid = Array.IndexOf(label.optionalValues, value) >= 0;

                    if (redefinitionIsValid)
                    {
                        // ProjectIndex itself is never updated here, so it keeps the project of
                        // the first definition. Every later redefinition from another project sets
                        // the flag again, and nothing in this method clears it.
                        if (label.ProjectIndex != projectInd)
                            label.BaseChangedFlag = true;

                        // Only the masked cells of Primary and Secondary are overwritten, and
                        // Current is left as is. The redefined value therefore shows up in the
                        // grid only after Current is reloaded from them.
                        label.Props.SetAll(LabelValueSetIds.Primary, value, targetMask, buildMask);
                        label.Props.SetAll(LabelValueSetIds.Secondary, value, targetMask, buildMask);
                    }
                }
            }

            //---------------------------- Data ----------------------------

            /// <summary>
            /// Search function which will find a particular LabelStorage in the container.
            /// </summary>
            /// <param name="str">name of the label you are looking for.</param>
            /// <returns>the LabelStorage object you searched for or null.</returns>
            public LabelClass FindName(string str)
            {
                // This is a linear search that returns the first match. Names stay unique because
                // AddLabel reuses an existing label with the same name.
                foreach (LabelClass i in labelCollection)
                {
                    if (i.Name == str)
                    {
                        return i;
                    }
                }
                return null;
            }

            /// <summary>
            /// Search function which will find a particular LabelStorage in the container that is a define.
            /// </summary>
            /// <param name="str">name of the label you are looking for</param>
            /// <returns>the LabelStorage object you searched for or null</returns>
            public LabelClass FindDefinesName(string str)
            {
                foreach (LabelClass i in labelCollection)
                {
                    // Only labels with DefineFlag set match, so a name held by a constant returns
                    // null here.
                    if (i.DefineFlag && i.Name == str)
                    {
                        return i;
                    }
                }
                return null;
            }
            /// <summary>
            /// Search function which will find a particular LabelStorage in the container that is a constant.
            /// </summary>
            /// <param name="str">name of the label you are looking for</param>
            /// <returns>the LabelStorage object you searched for or null</returns>
            public LabelClass FindConstantsName(string str)
            {
                foreach (LabelClass i in labelCollection)
                {
                    // Only labels without DefineFlag match, the counterpart of FindDefinesName.
                    if (!i.DefineFlag && i.Name == str)
                    {
                        return i;
                    }
                }
                return null;
            }

            //---------------------------- Triggers ----------------------------

            /// <summary>
            /// This function processes a new value if user edits an entry in the table.
            /// </summary>
            /// <param name="x">column number in the table of LabelValues</param>
            /// <param name="y">row number in the table of LabelValues</param>
            /// <param name="newValue">value entered by user</param>
            /// <param name="oldVal">value held before the edit</param>
            /// <returns></returns>
            public bool MySubItemValidate(int x, int y, string newValue, out string oldVal)
            {
                bool result = true;
                // The label comes from MyGlobals.EditLabelIndex, not from y; x and y only select
                // the cell within that label's Current set.
                LabelClass editingLabel = labelCollection[MyGlobals.EditLabelIndex];
                // The value is captured before validation so the caller can put it back when the
                // edit is rejected.
                oldVal = editingLabel.Props[LabelValueSetIds.Current][y][x];

                // OneOf, Bool and OnOff are not checked here and always pass, because result
                // starts as true. The other types show an error box when they fail.
                switch (editingLabel.LabelType)
                {
                    case LabelClass.LabelValueDataTypes.Int:
                        result = MyUtils.IsValidInt(newValue);
                        if (!result)
                            MessageBox.Show("Invalid integer number entered", MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case LabelClass.LabelValueDataTypes.Flt:
                        result = MyUtils.IsValidFloat(newValue);
                        if (!result)
                            MessageBox.Show("Invalid floating-point number entered", MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case LabelClass.LabelValueDataTypes.Def:
                        result = MyUtils.IsValidIdentifier(newValue);
                        if (!result)
                            MessageBox.Show("Invalid C++ identifier string entered", MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    case LabelClass.LabelValueDataTypes.Str:
                        result = MyUtils.IsValidString(newValue);
                        if (!result)
                            MessageBox.Show("Invalid C++ string entered", MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                }

                return result;
            }

            /// <summary>
            /// Check if editable labels are dirty (current values different from the secondary values)
            /// </summary>
            /// <returns>true if Labels have been modified</returns>
            public bool IsDirty()
            {
                foreach (LabelClass i in labelCollection)
                {
                    // This is dirty when Current differs from Secondary in any cell of any label.
                    // It returns at the first one found.
                    if (i.labelValueSets.IsDirty(LabelValueSetIds.Current, LabelValueSetIds.Secondary))
                        return true;
                }
                return false;
            }
        }// class LabelManagerClass
    }// class LabelClass
}
