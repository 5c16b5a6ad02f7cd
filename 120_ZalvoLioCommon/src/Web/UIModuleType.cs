namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// Numbers are explicit, so stored or transmitted values stay stable if members are reordered.
    /// </summary>
    public enum UIModuleType
    {
        Layout = 0,
        Tree = 1,
        Pager = 2,
        GridView = 3,
        GridView_Report = 4,
        DialogAndMessagebox = 5,
        Calendar = 6,
        Validate = 7,
        DropdownList = 8,
        Textbox = 9,
        Menu = 10,
        HtmlEditor = 11,
        RadioboxGroup = 12,
        CheckboxGroup = 13,
        Form = 14,
        HtmlDisplayField = 15,
        Uploader = 16,
        ListBox = 17,
        Detail = 18,
        Raty = 19,
        RegionBox = 20,
        Highcharts = 21,
        PicturePlayer = 22,
        OfficeControl = 23,
        SingleFieldEditor = 24,
        _Common,
        UIEditor,
        defaultCss,
        Base,
        InterunitStyleTree,
        DataView,
        Toolbar,
        FormEdit,
        CoreBase,
        Resource_ClientLog,
        Widgets_Panel,
        Core,
        Pinyin4jJs,
        UILinqExt,
        UIWidgets2,
    }
}
