/*
 * Declares data-aware ASP.NET web controls (a text box, a drop-down list and a check box) that
 * carry table, field, size and type metadata, along with the enums and interfaces that describe
 * it. Each control keeps its settings in private fields behind designer-visible properties, and
 * the attributes place them in property-grid categories and declare their defaults. The shared
 * interfaces let other code read the same metadata from any of the controls without knowing the
 * concrete type. Narrower interfaces add the search relation, the null flag, the drop-down
 * text/value choice and the check-box query values. Only DBTextBox ties a property to its base
 * control, copying DataFieldSize into TextBox.MaxLength.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ZENLEDOR.Web.Help
{
    /// <summary>
    /// 定义数据字段类型的枚举
    /// </summary>
    public enum DataFieldTypes : int
    {
        #region DataFieldTypes

        /// <summary>
        /// 文本
        /// </summary>
        StringType,

        /// <summary>
        /// 短时间
        /// </summary>
        ShortTimeType,

        /// <summary>
        /// 长时间
        /// </summary>
        LongTimeType,

        /// <summary>
        /// 日期
        /// </summary>
        DateType,

        /// <summary>
        /// 日期时间
        /// </summary>
        DateTimeType,

        /// <summary>
        /// 逻辑
        /// </summary>
        BooleanType,

        /// <summary>
        /// 整数
        /// </summary>
        IntegerType,

        /// <summary>
        /// 浮点数
        /// </summary>
        DoubleType

        #endregion
    }
    /// <summary>
    /// 定义DBCheckBox 数据类型
    /// </summary>
    public enum CheckBoxQueryValues : int
    {
        /// <summary>
        /// 选中,1
        /// 不选中,0
        /// </summary>
        XZ_1_BXZ_0,

        /// <summary>
        /// 选中,1
        /// 不选中,0,1
        /// </summary>
        XZ_1_BXZ_01,

        /// <summary>
        /// 选中,0 
        /// 不选中,O,1
        /// </summary>
        XZ_0_BXZ_O1,

        /// <summary>
        /// 选中,0
        /// 不选中,1
        /// </summary>
        XZ_0_BXZ_1,

        /// <summary>
        /// 选中,0,1
        /// 不选中,0
        /// </summary>
        XZ_01_BXZ_0,

        /// <summary>
        /// 选中,0,1
        /// 不选中,1
        /// </summary>
        XZ_O1_BXZ_1
    }
    /// <summary>
    /// 定义数据类型与字段类型的关系式
    /// </summary>
    public enum DataAndFieldRelation : int
    {
        #region DataAndFieldRelation
        /// <summary>
        /// =
        /// </summary>
        Equal,

        /// <summary>
        /// >
        /// </summary>
        GreaterThan,

        /// <summary>
        /// <
        /// </summary>
        LessThan,

        /// <summary>
        /// >=
        /// </summary>
        GreaterThanOrEqual,

        /// <summary>
        /// <=
        /// </summary>
        LessThanOrEqual,

        /// <summary>
        /// like
        /// </summary>
        Like,

        /// <summary>
        /// <>
        /// </summary>
        UnEqual
        #endregion
    }
    /// <summary>
    /// 定义DropDownList 控件中的数据类型
    /// </summary>
    public enum DropDownListTypes : int
    {
        /// <summary>
        /// 收集(查询,保存)时使用文本栏(Text)中的数据
        /// </summary>
        Text,

        /// <summary>
        /// 收集(查询,保存)时使用值栏(Value)的数据
        /// </summary>
        Value,

        /// <summary>
        /// 收集(查询,保存)时使用文本栏(Text)和值栏(Value)中的数据
        /// </summary>
        TextAndValue
    }
    /// <summary>
    /// 定义表格字段的属性（数据库中字段）
    /// </summary>
    public interface IDataTable
    {
        #region IDataTableMember

        /// <summary>
        /// 定义表名（数据库中的表名）
        /// </summary>
        string TableName
        {
            // Every implementation in this file trims the assigned text through
            // value.ToString().Trim(), so assigning null throws NullReferenceException rather than
            // storing null.
            get;
            set;
        }

        /// <summary>
        /// 定义字段的中文名称（数据库中表的字段名）
        /// </summary>
        string ChineseFieldName
        {
            // Kept apart from DataFieldName as a display label; no implementation here derives one
            // name from the other.
            get;
            set;
        }

        /// <summary>
        /// 定义字段的名称（数据库中表的字段名）
        /// </summary>
        string DataFieldName
        {
            // Implementations store the trimmed name and do not check that the column exists.
            get;
            set;
        }

        /// <summary>
        /// 定义字段的长度（数据库中表的字段名）
        /// </summary>
        int DataFieldSize
        {
            // Only DBTextBox gives this side effects, pushing the value into TextBox.MaxLength;
            // the other two controls just store the number.
            get;
            set;
        }

        /// <summary>
        /// 定义字段的类型（数据库中表的字段名）
        /// </summary>
        DataFieldTypes DataFieldType
        {
            // Implementations start at StringType, the zero enum value, except DBCheckBox, which
            // initialises its field to BooleanType.
            get;
            set;
        }
        #endregion
    }
    /// <summary>
    /// 定义与查询相关的属性
    /// </summary>
    public interface IDataSearch
    {
        #region IDataSearch

        /// <summary>
        /// 控件上的数据与数据库中字段的查询关系
        /// </summary>
        DataAndFieldRelation QueryCondition
        {
            // DBTextBox and DBDropDownList implement this, but DBCheckBox does not, so callers
            // must test for the interface before reading it.
            get;
            set;
        }

        #endregion
    }
    /// <summary>
    /// 检查该控件是否需要检查
    /// </summary>
    public interface ICheckNull
    {
        /// <summary>
        /// 该控件是否不能为空
        /// </summary>
        bool CanBeNull
        {
            // Implementations only store the flag, which starts as false; nothing in this file
            // reads it or checks the control's value against it.
            get;
            set;
        }

    }
    /// <summary>
    /// 定义与查询和保存数据相关的属性
    /// </summary>
    public interface IDBDropDownListMember
    {
        #region IDBDropDownListMember

        /// <summary>
        /// 指定该下拉框控件保存或读取时如何操作
        /// </summary>
        DropDownListTypes DDListType
        {
            // Text is the zero enum value, so an unassigned field already equals the DefaultValue
            // attribute on DBDropDownList.
            get;
            set;
        }

        /// <summary>
        /// 载入数据时的标识
        /// </summary>
        string LoadDataID
        {
            // DBDropDownList stores this with value.Trim(), so assigning null throws
            // NullReferenceException.
            get;
            set;
        }
        #endregion
    }
    /// <summary>
    /// 定义数据库文本控件的成员
    /// </summary>
    public interface IDBTextBoxMember
    {
    }
    /// <summary>
    /// 定义与查询保存数据相关的属性
    /// </summary>
    public interface IDBCheckBoxMember
    {
        #region IDBCheckBoxMember

        /// <summary>
        /// 指定该复选框控件保存或读取时如何操作
        /// </summary>
        CheckBoxQueryValues QueryValue
        {
            // DBCheckBox leaves its backing field at the zero member XZ_1_BXZ_0, which matches its
            // DefaultValue attribute.
            get;
            set;
        }

        #endregion
    }
    /// <summary>
    /// 定义数据库文本控件
    /// </summary>
    [ToolboxData("<{0}:DBTextBox runat=server></{0}:DBTextBox>")]
    public class DBTextBox : TextBox, IDBTextBoxMember, IDataTable, IDataSearch, ICheckNull
    {
        #region  DBTextBox Members

        /// <summary>
        /// Zero-initialised to Equal, the first member, which is also the value the QueryCondition
        /// DefaultValue attribute names.
        /// </summary>
        private DataAndFieldRelation m_QueryCondition;

        /// <summary>
        /// Holds null until TableName is assigned, so readers should treat null the same as an
        /// empty string.
        /// </summary>
        private string m_TableName;

        private string m_ChineseFieldName;

        private string m_DataFieldName;

        /// <summary>
        /// This is the single source for the input limit: both DataFieldSize and the hiding
        /// MaxLength copy it into base.MaxLength.
        /// </summary>
        private int m_DataFieldSize;

        private DataFieldTypes m_DataFieldType;

        /// <summary>
        /// Starts false, which matches the DefaultValue(false) attribute on CanBeNull.
        /// </summary>
        private bool m_CanBeNull;
        #endregion

        #region iDataTable 成员

        /// <summary>
        /// 通过提供的信息自动生成的表名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表的名称(不必与数据库中的表名相同)，也可以起到对界面上的控件分类的作用")]
        public string TableName
        {
            set
            {
                // Trim removes surrounding whitespace, so assigning " Orders " stores "Orders"; a
                // null value throws at the ToString call.
                this.m_TableName = value.ToString().Trim();
            }
            get
            {
                return this.m_TableName;
            }
        }

        /// <summary>
        /// 通过提供的信息自动生成的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段中文名称")]
        public string ChineseFieldName
        {
            set
            {
                // Trimmed like the table name, so a label typed with stray spaces in markup is
                // stored without them.
                this.m_ChineseFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_ChineseFieldName;
            }
        }

        /// <summary>
        /// 数据表中的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段名称")]
        public string DataFieldName
        {
            set
            {
                // The trimmed field name is what consumers compare against, so leading or trailing
                // spaces in markup do not carry through.
                this.m_DataFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_DataFieldName;
            }
        }

        /// <summary>
        /// 数据的长度
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(0),
        Description("数据的字段长度")]
        public int DataFieldSize
        {
            set
            {
                // The field must be written before MaxLength is assigned, because the hiding
                // MaxLength setter ignores its argument and reads m_DataFieldSize. For example,
                // setting 20 stores 20 first and then base.MaxLength becomes 20; with the lines
                // reversed, the previous size would be pushed instead.
                this.m_DataFieldSize = value;

                this.MaxLength = value;
            }
            get
            {
                // Reading the size also re-applies it to base.MaxLength, so a limit changed
                // through a TextBox-typed reference is overwritten the next time this getter runs.
                this.MaxLength = this.m_DataFieldSize;

                return this.m_DataFieldSize;
            }
        }


        /// <summary>
        /// 数据的类型
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(DataFieldTypes.StringType),
        Description("数据的字段类型")]
        public DataFieldTypes DataFieldType
        {
            set
            {
                this.m_DataFieldType = value;
            }

            get
            {
                return this.m_DataFieldType;
            }
        }

        /// <summary>
        /// 输入字符的长度
        /// </summary>
        [Bindable(true), Category("数据表部分"), DesignOnly(true), Browsable(false), DefaultValue(0),
        Description("允许输入的字符数")]
        public new int MaxLength
        {
            // This setter hides TextBox.MaxLength and discards the assigned value, resetting the
            // limit to m_DataFieldSize. MaxLength = 50 on a control whose DataFieldSize is 20
            // leaves the limit at 20. Code that holds the control as a TextBox reaches the base
            // property directly and bypasses this.
            set
            {
                base.MaxLength = this.m_DataFieldSize;
            }

            get
            {
                // The getter re-applies the field size before returning, so reading through
                // DBTextBox always yields the current DataFieldSize.
                base.MaxLength = this.m_DataFieldSize;

                return base.MaxLength;
            }
        }
        #endregion

        #region IDataSearch成员
        /// <summary>
        /// 数据与字段的查询关系
        /// </summary>
        [Bindable(true), Category("查询设置"), DefaultValue(DataAndFieldRelation.Equal),
        Description("数据与字段的关系")]
        public DataAndFieldRelation QueryCondition
        {
            set
            {
                // The relation is stored as given; turning it into an operator such as = or like
                // is not done in this class.
                this.m_QueryCondition = value;
            }
            get
            {
                return this.m_QueryCondition;
            }
        }
        #endregion

        #region ICheckNull 成员
        /// <summary>
        /// 该控件是否能为空值
        /// </summary>
        [Bindable(true), Category("数据检查"), DefaultValue(false),
        Description("是否要求不能为空")]
        public bool CanBeNull
        {
            set
            {
                // Stored only; the control does not validate Text against this flag.
                this.m_CanBeNull = value;
            }
            get
            {
                return this.m_CanBeNull;
            }
        }
        #endregion
    }
    /// <summary>
    /// 数据库下拉框控件
    /// </summary>
    [ToolboxData("<{0}:DBDropDownList runat=server></{0}:DBDropDownList>")]
    public class DBDropDownList : DropDownList, IDBDropDownListMember, IDataTable, ICheckNull, IDataSearch
    {
        #region DBDropDownList members
        /// <summary>
        /// Zero-initialised to Equal, matching the DefaultValue attribute on QueryCondition.
        /// </summary>
        private DataAndFieldRelation m_QueryCondition;

        private string m_TableName;

        private string m_ChineseFieldName;

        private string m_DataFieldName;

        private int m_DataFieldSize;

        private DataFieldTypes m_DataFieldType;

        /// <summary>
        /// Zero-initialised to Text, the DefaultValue for DDListType.
        /// </summary>
        private DropDownListTypes m_DDListType;

        /// <summary>
        /// Holds null until LoadDataID is assigned.
        /// </summary>
        private string m_LoadDataID;

        private bool m_CanBeNull;

        #endregion

        #region IDataTable 成员

        /// <summary>
        /// 通过提供的信息自动生成的表名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
         Description("数据表的名称(不必与数据库中的表名相同)，也可以起到对界面上的控件分类的作用")]
        public string TableName
        {
            get
            {
                return this.m_TableName;
            }
            set
            {
                // Trims like DBTextBox, so a null assignment throws at ToString.
                this.m_TableName = value.ToString().Trim();
            }
        }

        /// <summary>
        /// 通过提供的信息自动生成的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段中文名称")]
        public string ChineseFieldName
        {
            set
            {
                // The same trimming rule applies to the display label here as in the text box.
                this.m_ChineseFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_ChineseFieldName;
            }
        }

        /// <summary>
        /// 数据表中的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段名称")]
        public string DataFieldName
        {
            set
            {
                // Stored trimmed, like the text box's field name.
                this.m_DataFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_DataFieldName;
            }
        }

        /// <summary>
        /// 数据的长度
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(0),
        Description("数据的字段长度")]
        public int DataFieldSize
        {
            // Unlike DBTextBox, the size is only stored; DropDownList has no MaxLength for it to
            // drive.
            set
            {
                this.m_DataFieldSize = value;
            }
            get
            {
                return this.m_DataFieldSize;
            }
        }


        /// <summary>
        /// 数据的类型
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(DataFieldTypes.StringType),
        Description("数据的字段类型")]
        public DataFieldTypes DataFieldType
        {
            set
            {
                // The field starts at StringType unless markup or code assigns another type.
                this.m_DataFieldType = value;
            }

            get
            {
                return this.m_DataFieldType;
            }
        }
        #endregion

        #region IDBDropDownListMember成员
        /// <summary>
        /// 载入数据时需要使用的标识
        /// </summary>
        [Bindable(true), Category("载入数据"), DefaultValue(""),
        Description("载入数据的标识")]
        public string LoadDataID
        {
            get
            {
                return this.m_LoadDataID;
            }
            set
            {
                // Uses value.Trim() without ToString; either way, a null assignment throws
                // NullReferenceException.
                this.m_LoadDataID = value.Trim();
            }
        }


        /// <summary>
        /// 下拉列表框控件的类型
        ///   指示该下拉框的数据是文本还是值
        /// </summary>
        [Bindable(true), Category("查询设置"), DefaultValue(DropDownListTypes.Text),
        Description("是查询文本还是值，或者是保存文本还是值")]
        public DropDownListTypes DDListType
        {
            get
            {
                return this.m_DDListType;
            }
            set
            {
                // Accepts any DropDownListTypes value without checking, including an integer cast
                // outside Text, Value and TextAndValue.
                this.m_DDListType = value;
            }
        }
        #endregion

        #region IDataSearch成员
        /// <summary>
        /// 数据与字段的查询关系
        /// </summary>
        [Bindable(true), Category("查询设置"), DefaultValue(DataAndFieldRelation.Equal),
        Description("数据与字段的关系")]
        public DataAndFieldRelation QueryCondition
        {
            set
            {
                // Same storage as in DBTextBox, so both controls expose the relation through
                // IDataSearch in the same way.
                this.m_QueryCondition = value;
            }
            get
            {
                return this.m_QueryCondition;
            }
        }
        #endregion

        #region ICheckNull 成员
        /// <summary>
        /// 该控件是否能为空
        /// </summary>
        [Bindable(true), Category("数据检查"), DefaultValue(false),
        Description("是否要求不能为空")]
        public bool CanBeNull
        {
            set
            {
                // Stores the flag only; the selection is never checked here.
                this.m_CanBeNull = value;
            }
            get
            {
                return this.m_CanBeNull;
            }
        }
        #endregion
    }
    /// <summary>
    /// 数据库复选框控件
    /// </summary>
    [ToolboxData("<{0}:DBCheckBox runat=server></{0}:DBCheckBox>")]
    public class DBCheckBox : CheckBox, IDataTable, IDBCheckBoxMember
    {
        #region DBCheckBox members

        /// <summary>
        /// Zero-initialised to XZ_1_BXZ_0, the DefaultValue declared on QueryValue.
        /// </summary>
        private CheckBoxQueryValues m_QueryValue;

        private string m_TableName;

        private string m_ChineseFieldName;

        private string m_DataFieldName;

        private int m_DataFieldSize;

        /// <summary>
        /// Initialised explicitly because the zero enum value is StringType; this keeps the field
        /// consistent with the BooleanType DefaultValue attribute.
        /// </summary>
        private DataFieldTypes m_DataFieldType = DataFieldTypes.BooleanType;

        #endregion

        #region IDataTable 成员
        /// <summary>
        /// 通过提供的信息自动生成的表名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表的名称(不必与数据库中的表名相同)，也可以起到对界面上的控件分类的作用")]
        public string TableName
        {
            set
            {
                // A null assignment throws here too, because ToString is called before Trim.
                this.m_TableName = value.ToString().Trim();
            }

            get
            {
                return this.m_TableName;
            }
        }

        /// <summary>
        /// 通过提供的信息自动生成的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段中文名称")]
        public string ChineseFieldName
        {
            set
            {
                // Trimmed before storage, as in the other two controls.
                this.m_ChineseFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_ChineseFieldName;
            }
        }

        /// <summary>
        /// 数据表中的字段名
        /// </summary>
        [Bindable(true), Category("数据表部分"), DefaultValue(""),
        Description("数据表中的字段名称")]
        public string DataFieldName
        {
            set
            {
                // Trimmed before storage, so consumers get the bare field name.
                this.m_DataFieldName = value.ToString().Trim();
            }

            get
            {
                return this.m_DataFieldName;
            }
        }

        /// <summary>
        /// 数据的长度
        /// </summary>
        [Bindable(true), Category("数据表部分"), DesignOnly(true), Browsable(false), DefaultValue(0),
        Description("数据的字段长度")]
        public int DataFieldSize
        {
            // Browsable(false) keeps DataFieldSize out of the property grid, but code can still
            // assign any value, and nothing here uses it.
            set
            {
                this.m_DataFieldSize = value;
            }

            get
            {
                return this.m_DataFieldSize;
            }
        }


        /// <summary>
        /// 数据的类型
        /// </summary>
        [Bindable(true), Category("数据表部分"), DesignOnly(true), Browsable(false), DefaultValue(DataFieldTypes.BooleanType),
        Description("数据的字段类型")]
        public DataFieldTypes DataFieldType
        {
            set
            {
                // Also hidden by Browsable(false); code may still overwrite the BooleanType
                // default with any other type.
                this.m_DataFieldType = value;
            }

            get
            {
                return this.m_DataFieldType;
            }
        }
        #endregion

        #region IDBCheckBoxMember 成员

        /// <summary>
        /// CheckBox 在查询时,选中与不选中所代表的值
        /// </summary>
        [Bindable(true), Category("查询设置"), DefaultValue(CheckBoxQueryValues.XZ_1_BXZ_0),
        Description(" CheckBox 在查询时,选中与不选中所代表的值")]
        public CheckBoxQueryValues QueryValue
        {
            set
            {
                // The control only stores the choice and does not itself turn Checked into a query
                // value.
                this.m_QueryValue = value;
            }
            get
            {
                return this.m_QueryValue;
            }
        }
        #endregion
    }
}
