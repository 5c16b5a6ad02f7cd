/*
 * Fills a Word template from DataTables and callbacks by replacing DOCPROPERTY fields whose names
 * point at data columns. It also manages the document's custom properties and its protection.
 * MakeReport copies the template into memory and fills the Master-marked fields from the first
 * master row. Then, in each table holding a Detail-marked field, it clones the row with that field
 * once per row of the matching detail DataTable. Every fill runs three passes over the same
 * container, one per field layout (a SimpleField, a field split across runs, and a whole
 * instruction in one FieldCode), and swaps each resolved field for text, an inline picture or an
 * HTML altChunk. The marker map and the three regexes are shared static state, set once in the
 * static constructor and read by every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.CustomProperties;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using System.Data;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.WordReport
{
    /// <summary>
    /// Holds no instance state: every member is static, and the only shared data is the marker map
    /// and the compiled regexes, which no method here changes after the static constructor has run.
    /// </summary>
    public sealed class WordReportHelper
    {
        /// <summary>
        /// 报表字段样式对应的分隔符
        /// </summary>
        public static Dictionary<ReportFieldStyle, char> FiledStyleSpecCharMap = new Dictionary<ReportFieldStyle, char>();

        /// <summary>
        /// Sets the three shared regexes and the field marker map before any static member runs.
        /// The map holds only Master, Detail and SystemVar, so a lookup with any other
        /// ReportFieldStyle throws KeyNotFoundException.
        /// </summary>
        static WordReportHelper()
        {
            // Captures the text between "DOCPROPERTY" plus one whitespace and the last whitespace
            // before a backslash-asterisk switch. The greedy group keeps the surrounding spaces,
            // so every caller trims it: "DOCPROPERTY  @Qty  \* MERGEFORMAT" captures " @Qty ",
            // which trims to "@Qty". When there is no match the group value is empty, so callers
            // get an empty name rather than null.
            extractName = new Regex("DOCPROPERTY\\s(?<name>.*)\\s\\\\\\*");
            // Treats a value as a whole HTML document only if, after optional leading whitespace,
            // it opens with an html tag and later closes it, with the backreference repeating the
            // tag name. The match ignores case. Values that fail it are wrapped in a UTF-8 page
            // shell by the fill passes.
            htmlOk = new Regex(@"^\s*<\s*(html)\s*>(.|\n)*?</\s*\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Matches img-like tags and captures in "src" the value after src= up to the next
            // quote or whitespace; ReplaceImgPath rewrites the app-relative captures.
            ServerhtmlImage = new Regex("<[img]+([^>].*?)src=[\\s'\"]\\s*(?<src>.*?)[\\s'\"](.*?)>", RegexOptions.IgnoreCase);

            // The leading character of a DOCPROPERTY name sets the field's kind. A name starting
            // with the Master, Detail or SystemVar marker is filled from the master row, a detail
            // row or the system-variable callback, and the marker is trimmed before the name is
            // looked up.
            FiledStyleSpecCharMap.Add(ReportFieldStyle.Master, '\x0021');
            FiledStyleSpecCharMap.Add(ReportFieldStyle.Detail, '@');
            FiledStyleSpecCharMap.Add(ReportFieldStyle.SystemVar, '#');
        }

        #region 像素转换
        /// <summary>  像素转磅  </summary>
        private static int pixels2point(int pixel)
        {
            // Integer arithmetic truncates: 96 px gives 72 pt, and 10 px gives 720 / 96 = 7 pt.
            // Multiplying first keeps precision, but it overflows int for pixel values above about
            // 29 million.
            return pixel * 72 / 96;
        }

        /// <summary>  像素转EMU  </summary>
        private static int Pixel2EMU(int pixel, float Resolution)
        {
            // Uses 914400 EMU per inch, so pixel / Resolution is the size in inches. At 96 DPI,
            // 100 px gives 952500 EMU, and the result is truncated to int.
            return (int)((float)pixel * 914400f / Resolution);
        }

        #endregion

        #region 通用自定义属性访问与更改
        /// <summary>
        /// 获取所有自定义属性
        /// </summary>
        public static Dictionary<string, CustomDocumentProperty> GetAllCustomDocumentPropertyMap(WordprocessingDocument doc)
        {
            // The map is keyed by property name. A document without a custom properties part or a
            // Properties element yields an empty map, not null, and Dictionary.Add throws
            // ArgumentException if two properties share a name.
            Dictionary<string, CustomDocumentProperty> retVal = new Dictionary<string, CustomDocumentProperty>();
            var customFilePropertiesPart = doc.CustomFilePropertiesPart;
            if (customFilePropertiesPart != null)
            {
                var properties = customFilePropertiesPart.Properties;
                if (properties != null)
                {
                    // Every child of Properties is cast to CustomDocumentProperty, so a child of
                    // any other element type throws InvalidCastException here.
                    var list = properties.ToList().Select(item => (CustomDocumentProperty)item);
                    foreach (var item in list)
                    {
                        retVal.Add(item.Name, item);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// 更改具体自定义属性
        /// </summary>
        public static void ChangePropertyValue(WordprocessingDocument doc, string PropertyName, string newPropertyValue)
        {
            // Only changes an existing property. With no custom part, no Properties element or no
            // property of that name, the call returns quietly and creates nothing.
            var customFilePropertiesPart = doc.CustomFilePropertiesPart;
            if (customFilePropertiesPart == null)
                return;
            var properties = customFilePropertiesPart.Properties;
            if (properties != null)
            {
                // Name matching is exact and case-sensitive, and only the first property with that
                // name is changed.
                var item = properties.Where(p => ((CustomDocumentProperty)p).Name.Value == PropertyName).FirstOrDefault();
                if (item != null)
                {
                    ((CustomDocumentProperty)item).VTLPWSTR.Text = newPropertyValue.ToString();
                    // Writes the changed Properties tree to the part's stream right away. The new
                    // text has gone into the property's VTLPWSTR string value.
                    properties.Save();
                }
            }
        }

        /// <summary>
        /// 往文档中添加自定义属性
        /// </summary>
        public static List<CustomDocumentProperty> AddCustomProperty(WordprocessingDocument doc, List<ReportField> listField)
        {
            // Returns null, not an empty list, for a null or empty field list, and leaves the
            // document untouched without creating a part.
            if (listField == null || listField.Count == 0)
                return null;

            // A document without custom properties gets a new part with an empty Properties root,
            // so the loop below always has a container to append to.
            var customFilePropertiesPart = doc.CustomFilePropertiesPart;
            if (customFilePropertiesPart == null)
            {
                customFilePropertiesPart = doc.AddCustomFilePropertiesPart();
                customFilePropertiesPart.Properties = new Properties();
            }
            var properties = customFilePropertiesPart.Properties;
            List<CustomDocumentProperty> newProperties = new List<CustomDocumentProperty>();

            if (properties != null)
            {
                foreach (var item in listField)
                {
                    // Replaces by FileName: an existing property with the same name is removed and
                    // a fresh one is appended at the end. Re-adding a field therefore moves it
                    // last and resets its value to DisplayName. With duplicate FileNames in
                    // listField, only the last one stays in the document, while newProperties
                    // still holds every object created.
                    var old = properties.Where(p => ((CustomDocumentProperty)p).Name.Value == item.FileName).FirstOrDefault();
                    if (old != null)
                        old.Remove();

                    // Each property stores the field's DisplayName as its string value and
                    // FileName as its name. The table builders later show this value both as a
                    // label and as the field's cached result.
                    CustomDocumentProperty property = new CustomDocumentProperty();
                    property.VTLPWSTR = new DocumentFormat.OpenXml.VariantTypes.VTLPWSTR(item.DisplayName);
                    property.FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
                    property.Name = item.FileName;
                    properties.AppendChild(property);
                    newProperties.Add(property);
                }

                //重新生成自定义属性ID
                int iCount = 2;
                // PropertyIds are renumbered from 2 upward, in document order, over all properties
                // old and new, so ids stay unique after removals. Three properties end with ids 2,
                // 3 and 4.
                foreach (var obj in properties)
                {
                    CustomDocumentProperty customProperty = (CustomDocumentProperty)obj;
                    customProperty.PropertyId = iCount++;
                }

                // Saves once, after every add and renumber, rather than after each field.
                properties.Save();
            }
            return newProperties;
        }

        #endregion

        /// <summary>
        /// 将custormprop列表的自定义属性按照每行custormpropperow列输出的master类型表格
        /// </summary>
        private static void CreateReportMasterTableByCustomDocumentProperty(WordprocessingDocument doc, List<CustomDocumentProperty> props, List<string> htmlField = null, OpenXmlElement pos = null, int custormpropperow = 2)
        {
            // Builds a full-width table without borders that holds custormpropperow label/value
            // pairs per row. Each property named in htmlField instead gets a bold label paragraph
            // and a field paragraph. Everything goes to the end of the body when pos is null, and
            // otherwise in front of pos.
            List<CustomDocumentProperty> UpdateProps = props;
            if (htmlField != null)
            {
                // HTML properties stay out of the grid. The fill passes only swap in an altChunk
                // when the field's paragraph sits directly under Body, which a cell paragraph
                // never does.
                UpdateProps = props.Where(p => htmlField.IndexOf(p.Name.Value) < 0).ToList();
            }

            int RowCount;
            // Ceiling division: 5 properties at 2 per row give 5 / 2 + 1 = 3 rows, the last
            // holding one filled pair and one empty pair, while 4 properties give exactly 2 rows.
            // A custormpropperow of 0 throws DivideByZeroException.
            if (UpdateProps.Count % custormpropperow != 0)
            {
                RowCount = UpdateProps.Count / custormpropperow + 1;
            }
            else
            {
                RowCount = UpdateProps.Count / custormpropperow;
            }

            Table table = new Table();

            TableProperties tblProp1 = new TableProperties(
                new TableWidth() { Width = "5000", Type = TableWidthUnitValues.Pct }
                );
            table.Append(tblProp1);

            TableGrid tgTemp = new TableGrid();
            // Two grid columns per slot, one for the label and one for the value, so 2 slots per
            // row make 4 columns. Widths are left for Word to work out.
            for (int i = 0; i < custormpropperow * 2; i++)
            {
                tgTemp.Append(new GridColumn());
            }
            table.Append(tgTemp);

            int curpropindex = 0;
            //创建行
            for (int r = 0; r < RowCount; r++)
            {
                TableRow tr = new TableRow();

                for (int p = 0; p < custormpropperow; p++)
                {
                    // Row-major index into UpdateProps. Slots past the end still get both cells,
                    // so every row has the same column count as the grid.
                    curpropindex = r * custormpropperow + p;

                    TableCellProperties tableCellProperties = new TableCellProperties();
                    TableCellMargin margin = new TableCellMargin();
                    // Margins of 100 dxa (twentieths of a point) on each side. They are built anew
                    // for every cell, because each cell needs its own TableCellProperties element.
                    margin.LeftMargin = new LeftMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                    margin.RightMargin = new RightMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                    tableCellProperties.Append(margin);

                    TableCell tc = new TableCell();
                    tc.Append(tableCellProperties);
                    // Label cell: right-aligned bold text from the property's value with leading
                    // Master markers removed. TrimStart drops every leading occurrence, so a value
                    // that starts with two markers shows with neither.
                    tc.Append(new Paragraph(new ParagraphProperties(new Justification()
                    {
                        Val = JustificationValues.Right
                    }),
                        new Run(new RunProperties(new Bold()), CreateText(curpropindex < UpdateProps.Count ? UpdateProps[curpropindex].VTLPWSTR.Text.TrimStart(FiledStyleSpecCharMap[ReportFieldStyle.Master]) : ""))
                    ));
                    tr.Append(tc);

                    tableCellProperties = new TableCellProperties();
                    margin = new TableCellMargin();
                    margin.LeftMargin = new LeftMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                    margin.RightMargin = new RightMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                    tableCellProperties.Append(margin);

                    tc = new TableCell();
                    Paragraph paragraph = new Paragraph(new ParagraphProperties(new Justification() { Val = JustificationValues.Left }));
                    // Value cell: a SimpleField with instruction " DOCPROPERTY  name  \*
                    // MERGEFORMAT" whose run shows the property's current value. Empty slots get a
                    // bare paragraph, because a table cell must contain at least one.
                    if (curpropindex < UpdateProps.Count)
                    {
                        paragraph.Append(new SimpleField(
                            new Run(new RunProperties(new RunFonts() { Hint = FontTypeHintValues.EastAsia }), CreateText(UpdateProps[curpropindex].VTLPWSTR.Text)))
                        {
                            Instruction = string.Format(@" DOCPROPERTY  {0}  \* MERGEFORMAT ", UpdateProps[curpropindex].Name)
                        });
                    }
                    tc.Append(tableCellProperties);
                    tc.Append(paragraph);
                    tr.Append(tc);
                }

                table.Append(tr);
            }
            // Inserting before pos keeps the order across blocks: each table or paragraph lands
            // just ahead of the same anchor, after those placed earlier.
            if (pos == null)
                doc.MainDocumentPart.Document.Body.Append(table);
            else
                doc.MainDocumentPart.Document.Body.InsertBefore(table, pos);

            if (htmlField != null)
            {
                // Each HTML property comes after the table as a bold label paragraph followed by a
                // paragraph holding only its DOCPROPERTY field. Both are direct children of Body,
                // so a later fill pass can replace the field paragraph with an altChunk.
                UpdateProps = props.Where(p => htmlField.IndexOf(p.Name.Value) >= 0).ToList();
                foreach (var dr in UpdateProps)
                {

                    Paragraph p = new Paragraph(new ParagraphProperties(new Justification()
                    {
                        Val = JustificationValues.Left
                    }),
                        new Run(new RunProperties(new Bold()), CreateText(dr.VTLPWSTR.Text.TrimStart(FiledStyleSpecCharMap[ReportFieldStyle.Master])))
                    );
                    if (pos == null)
                        doc.MainDocumentPart.Document.Body.Append(p);
                    else
                        doc.MainDocumentPart.Document.Body.InsertBefore(p, pos);

                    p = new Paragraph(new ParagraphProperties(new Justification()
                    {
                        Val = JustificationValues.Left
                    }),
                    new SimpleField(new Run(new RunProperties(new RunFonts() { Hint = FontTypeHintValues.EastAsia }), CreateText(dr.VTLPWSTR.Text)))
                    {
                        Instruction = string.Format(@" DOCPROPERTY  {0}  \* MERGEFORMAT ", dr.Name)
                    }
                    );
                    if (pos == null)
                        doc.MainDocumentPart.Document.Body.Append(p);
                    else
                        doc.MainDocumentPart.Document.Body.InsertBefore(p, pos);
                }
            }
        }

        private static void CreateReportDetailTableByCustomDocumentProperty(WordprocessingDocument doc, List<CustomDocumentProperty> props, OpenXmlElement pos)
        {
            // Builds a bordered full-width table with one column per property: a bold, centered
            // header row of labels, then one row of DOCPROPERTY fields. When the property names
            // carry the Detail marker, MakeReport finds a field in that second row, treats the row
            // as its template and clones it once per detail DataRow.
            Table table = new Table();

            // Single borders of size 4, in eighths of a point, on all outer edges and between
            // every row and column.
            TableProperties tblProp1 = new TableProperties(
                new TableWidth() { Width = "5000", Type = TableWidthUnitValues.Pct },
                new TableBorders(
                    new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U },
                    new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U },
                    new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U },
                    new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U },
                    new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U },
                    new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 4U }
                )
            );
            table.Append(tblProp1);

            TableGrid tgTemp = new TableGrid();
            for (int i = 0; i < props.Count; i++)
            {
                tgTemp.Append(new GridColumn());
            }
            table.Append(tgTemp);

            TableRow tr = new TableRow();
            for (int i = 0; i < props.Count; i++)
            {
                TableCellProperties tableCellProperties = new TableCellProperties();
                TableCellMargin margin = new TableCellMargin();
                margin.LeftMargin = new LeftMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                margin.RightMargin = new RightMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                tableCellProperties.Append(margin);

                TableCell tc = new TableCell();
                tc.Append(tableCellProperties);
                // Header label: the stored display text with leading Detail markers trimmed.
                tc.Append(new Paragraph(new ParagraphProperties(new Justification()
                {
                    Val = JustificationValues.Center
                }),
                    new Run(new RunProperties(new Bold()), CreateText(props[i].VTLPWSTR.Text.TrimStart(FiledStyleSpecCharMap[ReportFieldStyle.Detail])))
                ));
                tr.Append(tc);
            }
            table.Append(tr);

            //公式本身   
            tr = new TableRow();
            for (int i = 0; i < props.Count; i++)
            {

                TableCellProperties tableCellProperties = new TableCellProperties();
                TableCellMargin margin = new TableCellMargin();
                margin.LeftMargin = new LeftMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                margin.RightMargin = new RightMargin() { Width = "100", Type = TableWidthUnitValues.Dxa };
                tableCellProperties.Append(margin);

                TableCell tc = new TableCell();
                tc.Append(tableCellProperties);
                // This paragraph gets no Justification, so field cells keep the default paragraph
                // alignment, unlike the centered header.
                tc.Append(new Paragraph(
                    new SimpleField(new Run(new RunProperties(new RunFonts() { Hint = FontTypeHintValues.EastAsia }), CreateText(props[i].VTLPWSTR.Text)))
                    { Instruction = string.Format(@" DOCPROPERTY  {0}  \* MERGEFORMAT ", props[i].Name) }
                    ));
                tr.Append(tc);
            }
            table.Append(tr);
            if (pos == null)
                doc.MainDocumentPart.Document.Body.Append(table);
            else
                doc.MainDocumentPart.Document.Body.InsertBefore(table, pos);
        }

        private static string GetSimpleFieldName(TableCell cell, ReportFieldStyle flag)
        {
            // Looks only at the first SimpleField in the cell, nested ones included. It returns
            // null when there is none or its instruction is unset, and an empty name when the
            // instruction does not fit the DOCPROPERTY pattern.
            var field = cell.Descendants<SimpleField>().FirstOrDefault();
            if (field == null)
                return null;

            if (field.Instruction.HasValue)
            {
                // With flag Detail, " DOCPROPERTY  @Qty  \* MERGEFORMAT " is trimmed, matched as "
                // @Qty ", trimmed again and stripped of leading markers, giving "Qty".
                return extractName.Match(field.Instruction.Value.Trim()).Groups["name"].Value.Trim().TrimStart(FiledStyleSpecCharMap[flag]);
            }
            return null;
        }

        private static string GetFileCode1FieldName(TableCell cell, ReportFieldStyle flag)
        {
            // Second layout: a field split across runs. A run with a Begin FieldChar comes first,
            // then separate FieldCode runs for "DOCPROPERTY", the bare name and "\* MERGEFORMAT",
            // then a run with a Separate FieldChar. Only the first paragraph in the cell that
            // holds any FieldCode is searched.
            var paragraph = cell.Descendants<Paragraph>().Where(p => p.Descendants<FieldCode>().Count() > 0).FirstOrDefault();
            if (paragraph == null)
                return null;

            string retVal = null;
            int i, j;
            FieldChar startchar, separatorchar;
            var runList = paragraph.Elements<Run>().ToList();
            // Each Begin is paired with the next Separate after it. If none follows, the scan
            // stops, since no later Begin could be completed either.
            for (i = 0; i < runList.Count; i++)
            {
                startchar = runList[i].OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Begin);
                if (startchar == null)
                    continue;
                separatorchar = null;
                for (j = i + 1; j < runList.Count; j++)
                {
                    separatorchar = runList[j].OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Separate);
                    if (separatorchar != null)
                        break;
                }
                if (separatorchar == null)
                    break;

                FieldCode docPropertyCode = null, fieldStr = null, mergeFormat = null;
                Text cellValueText = null;
                // Within the Begin..Separate span, the keyword and switch pieces must carry
                // xml:space=preserve and the name piece must have no space attribute. A later
                // match of the same kind overwrites an earlier one.
                for (int k = i + 1; k < j; k++)
                {
                    var fieldCode = runList[k].OfType<FieldCode>().FirstOrDefault();
                    if (fieldCode != null)
                    {
                        if (fieldCode.Text.Trim() == @"\* MERGEFORMAT" && fieldCode.Space == SpaceProcessingModeValues.Preserve)
                        {
                            mergeFormat = fieldCode;
                        }
                        else if (fieldCode.Text.Trim() == "DOCPROPERTY" && fieldCode.Space == SpaceProcessingModeValues.Preserve)
                        {
                            docPropertyCode = fieldCode;
                        }
                        else if (fieldCode.Space == null)//空格属性为空的是要求的
                        {
                            fieldStr = fieldCode;
                        }
                    }
                    else
                    {
                        // A Text run counts as the cached value only if the run just before it
                        // holds an End FieldChar, and the search stays inside the Begin..Separate
                        // span.
                        var val = runList[k].Descendants<Text>().FirstOrDefault();
                        if (val != null && runList[k].PreviousSibling() != null)
                        {
                            if (runList[k].PreviousSibling().OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.End) != null)
                            {
                                cellValueText = val;
                            }
                        }
                    }
                }

                // All four pieces must be found; a partial span is skipped. The name is the
                // unspaced piece with its leading markers trimmed, e.g. "@Qty" with flag Detail
                // gives "Qty".
                if (docPropertyCode != null && mergeFormat != null && fieldStr != null && cellValueText != null)
                {
                    retVal = fieldStr.Text.TrimStart(FiledStyleSpecCharMap[flag]);
                    return retVal;
                }

                // Jumps to the Separate run; the loop's i++ then resumes at the run after it.
                i = j;
            }
            return retVal;
        }

        private static string GetFileCode2FieldName(TableCell cell, ReportFieldStyle flag)
        {
            // Third layout: the whole "DOCPROPERTY name \* ..." instruction sits in a single
            // FieldCode between a Begin and a Separate. The first FieldCode in any span that
            // matches extractName wins, and its name is returned trimmed and marker-stripped; the
            // result is null when no span matches.
            var paragraph = cell.Descendants<Paragraph>().Where(p => p.Descendants<FieldCode>().Count() > 0).FirstOrDefault();
            if (paragraph == null)
                return null;

            int i, j;
            FieldChar startchar, separatorchar;
            List<Run> runList = paragraph.Elements<Run>().ToList();
            for (i = 0; i < runList.Count; i++)
            {
                startchar = runList[i].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Begin);
                if (startchar == null)
                    continue;
                separatorchar = null;
                for (j = i + 1; j < runList.Count; j++)
                {
                    separatorchar = runList[j].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Separate);
                    if (separatorchar != null)
                        break;
                }
                if (separatorchar == null)
                    break;

                for (int s = i + 1; s < j; s++)
                {
                    var fieldCode = runList[s].OfType<FieldCode>().FirstOrDefault();
                    if (fieldCode != null && extractName.IsMatch(fieldCode.Text.Trim()))
                    {
                        var fieldstr = extractName.Match(fieldCode.Text.Trim()).Groups["name"].Value.Trim().TrimStart(FiledStyleSpecCharMap[flag]);
                        return fieldstr;
                    }
                }
                i = j;
            }
            return null;
        }

        private static string GetCellFieldName(TableCell cell, ReportFieldStyle flag)
        {
            // Tries the SimpleField layout, then the split-run layout, then the single-FieldCode
            // layout. A null or blank result falls through, so the first non-blank name wins.
            string fieldName = GetSimpleFieldName(cell, flag);

            if (!string.IsNullOrWhiteSpace(fieldName))
                return fieldName;

            fieldName = GetFileCode1FieldName(cell, flag);

            if (!string.IsNullOrWhiteSpace(fieldName))
                return fieldName;

            return GetFileCode2FieldName(cell, flag);
        }

        /// <summary>
        /// 更改单位自定义属性的显示数据-更新系统变量
        /// </summary>
        private static void UpdateCustormPropertyOwnerDisplayForSystemVar(WordprocessingDocument doc,
            OpenXmlCompositeElement container, Func<string, string> SystemVarCal = null)
        {
            // Without a callback, system-variable fields are left as they are. The three passes
            // run with the SystemVar marker and no HTML or image lists, so every resolved value
            // goes in as plain text, and a null from SystemVarCal leaves that field untouched.
            if (SystemVarCal == null)
                return;
            //合并域-查正域  
            CheckSimpleField(doc, container, SystemVarCal, ReportFieldStyle.SystemVar, null, null, null, null);
            //运行域  
            CheckFieldCode1(doc, container, SystemVarCal, ReportFieldStyle.SystemVar, null, null, null, null);
            //开始符  
            CheckFieldCode2(doc, container, SystemVarCal, ReportFieldStyle.SystemVar, null, null, null, null);
        }

        /// <summary>
        /// Shared by the lookup and fill methods; they are assigned only in the static constructor.
        /// </summary>
        static Regex extractName, htmlOk, ServerhtmlImage;
        private static string ReplaceImgPath(string WebServerAppPath, string html)
        {
            // Returns the input unchanged when either argument is null or empty, so without an app
            // path "~" sources stay as written.
            if (string.IsNullOrEmpty(html) || string.IsNullOrEmpty(WebServerAppPath))
                return html;

            var match = ServerhtmlImage.Match(html);
            while (match.Success)
            {
                // Each src that starts with "~" has the tilde replaced by the app path: with
                // WebServerAppPath "/app", "~/img/a.png" becomes "/app/img/a.png". Replace changes
                // every occurrence of that src text in the HTML. NextMatch keeps walking the
                // string the first Match was taken from, so the rewrites do not shift the scan.
                string val = match.Groups["src"].ToString();
                if (!string.IsNullOrEmpty(val) && val.StartsWith("~"))
                {
                    html = html.Replace(val, WebServerAppPath + val.TrimStart('~'));
                }
                match = match.NextMatch();
            }
            return html;
        }

        /// <summary>
        /// 更改单位自定义属性的显示数据
        /// </summary>
        private static void CheckSimpleField(WordprocessingDocument doc, OpenXmlCompositeElement container,
            Func<string, string> returnValue, ReportFieldStyle flag, List<string> htmlField, List<string> ImageField,
            Func<string, string, string> ImagePathCal = null, string WebServerAppPath = null)
        {
            //合并域-查正域  
            var fields = container.Descendants<SimpleField>().Where(s =>
            {
                // Keeps only SimpleFields whose DOCPROPERTY name starts with this flag's marker,
                // so a Master pass never touches Detail or SystemVar fields. ToList fixes the set
                // before the loop detaches fields, which would otherwise disturb the lazy
                // descendant walk.
                if (s.Instruction.HasValue)
                {
                    string field = extractName.Match(s.Instruction.Value.Trim()).Groups["name"].Value.Trim();
                    return field.StartsWith(FiledStyleSpecCharMap[flag].ToString());
                }
                return false;
            }).ToList();

            string fname;
            string val;
            foreach (SimpleField field in fields)
            {
                if (field.Instruction.HasValue)
                {
                    fname = extractName.Match(field.Instruction.Value.Trim()).Groups["name"].Value.Trim().TrimStart(FiledStyleSpecCharMap[flag]);

                    // A null from the callback means there is no value for this name and leaves
                    // the field in place; an empty string still replaces it.
                    val = returnValue(fname);

                    if (val != null)
                    {
                        // The HTML list is checked before the image list, so a name in both is
                        // handled as HTML.
                        if (htmlField != null && htmlField.IndexOf(fname) >= 0)
                        {
                            // A value that is not already a whole html document is wrapped in a
                            // page shell declaring UTF-8, because the altChunk part is imported as
                            // HTML.
                            string html = ReplaceImgPath(WebServerAppPath, val);
                            if (!htmlOk.IsMatch(html))
                                html = string.Format("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>{0}</body></html>", html);
                            var chunk = CreateHtmlAltChunk(doc, html);
                            // The swap happens only when the field's paragraph is a direct child
                            // of Body, and then the whole paragraph, with any other text it held,
                            // is replaced by the chunk. Otherwise the field stays in place.
                            if (field.Parent.Parent is Body)
                            {
                                field.Parent.InsertAfterSelf(chunk);
                                field.Parent.Remove();
                            }
                        }
                        else if (ImageField != null && ImageField.IndexOf(fname) >= 0)
                        {
                            string imageFilename = val;
                            if (ImagePathCal != null)
                            {
                                imageFilename = ImagePathCal(fname, imageFilename);
                            }
                            // A file that does not exist leaves the field as it was. An existing
                            // file becomes a 100x100 pixel inline picture appended at the end of
                            // the field's paragraph.
                            if (System.IO.File.Exists(imageFilename))
                            {
                                var drawing = CreateImage(doc, imageFilename, 100, 100);
                                field.Parent.Append(new Run(drawing));
                                field.Remove();
                            }
                        }
                        else
                        {
                            // The field's first run is cloned to keep its formatting, its Text
                            // children are dropped, and the value is written with line breaks. The
                            // new run goes to the end of the paragraph, so text that followed the
                            // field ends up before the value. A field with no run, or with no
                            // parent, is left as it is.
                            var run = field.GetFirstChild<Run>();
                            if (run != null && field.Parent != null)
                            {
                                var txt = (Run)run.Clone();
                                txt.RemoveAllChildren<Text>();
                                CreateRunChild(txt, val);
                                field.Parent.Append(txt);
                                field.Remove();
                            }
                        }
                    }

                }
            }
        }

        private static void CreateRunChild(Run parentr, string txt)
        {
            // Splits on Environment.NewLine and on a bare "\n" with empty pieces kept, and puts a
            // Break between pieces. "a\nb\n" gives Text a, Break, Text b, Break, then an empty
            // Text; a value with no newline becomes a single Text.
            string[] txts = txt.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
            for (int i = 0; i < txts.Length; ++i)
            {
                parentr.Append(new Text(txts[i]));
                if (i + 1 >= txts.Length) break;
                parentr.Append(new Break());
            }
        }

        /// <summary>
        /// 更改单位自定义属性的显示数据
        /// </summary>
        private static void CheckFieldCode1(WordprocessingDocument doc, OpenXmlCompositeElement container,
            Func<string, string> returnValue, ReportFieldStyle flag, List<string> htmlField, List<string> ImageField,
            Func<string, string, string> ImagePathCal = null, string WebServerAppPath = null)
        {
            //运行域  
            var paragraphs = container.Descendants<Paragraph>().Where(p => p.Descendants<FieldCode>()
                .Where(f => f.Space == null && f.Text.StartsWith(FiledStyleSpecCharMap[flag].ToString())).Count() > 0).ToList();

            // Split-run pass: only paragraphs holding an unspaced FieldCode that starts with this
            // flag's marker are visited. Each Begin/Separate span is searched the same way as in
            // GetFileCode1FieldName. runList is a snapshot taken before any edit, so removals do
            // not shift the indexes being walked.
            string fname, val;
            int i, j;
            FieldChar startchar, separatorchar;
            List<Run> runList;
            foreach (var paragraph in paragraphs)
            {
                runList = paragraph.Elements<Run>().ToList();
                for (i = 0; i < runList.Count; i++)
                {
                    startchar = runList[i].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Begin);
                    if (startchar == null)
                        continue;
                    separatorchar = null;
                    for (j = i + 1; j < runList.Count; j++)
                    {
                        separatorchar = runList[j].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Separate);
                        if (separatorchar != null)
                            break;
                    }
                    if (separatorchar == null)
                        break;

                    FieldCode docPropertyCode = null, fieldStr = null, mergeFormat = null;
                    Text cellValueText = null;
                    Run cellValueRun = null;
                    // Besides the four code pieces, this pass records cellValueRun. That run and
                    // the End run just before it are removed when the value is written.
                    for (int k = i + 1; k < j; k++)
                    {
                        var fieldCode = runList[k].OfType<FieldCode>().FirstOrDefault();
                        if (fieldCode != null)
                        {
                            if (fieldCode.Text.Trim() == @"\* MERGEFORMAT" && fieldCode.Space == SpaceProcessingModeValues.Preserve)
                            {
                                mergeFormat = fieldCode;
                            }
                            else if (fieldCode.Text.Trim() == "DOCPROPERTY" && fieldCode.Space == SpaceProcessingModeValues.Preserve)
                            {
                                docPropertyCode = fieldCode;
                            }
                            else if (fieldCode.Space == null)//空格属性为空的是要求的
                            {
                                fieldStr = fieldCode;
                            }
                        }
                        else
                        {
                            var runText = runList[k].Descendants<Text>().FirstOrDefault();
                            if (runText != null && runList[k].PreviousSibling() != null)
                            {
                                if (runList[k].PreviousSibling().OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.End) != null)
                                {
                                    cellValueText = runText;
                                    cellValueRun = runList[k];
                                }
                            }
                        }
                    }

                    if (docPropertyCode != null && mergeFormat != null && fieldStr != null && cellValueText != null)
                    {
                        // Strips leading markers from the name piece; a null callback result
                        // leaves the whole field untouched.
                        fname = fieldStr.Text.TrimStart(FiledStyleSpecCharMap[flag]);
                        val = returnValue(fname);
                        if (val != null)
                        {
                            if (htmlField != null && htmlField.IndexOf(fname) >= 0)
                            {
                                string html = ReplaceImgPath(WebServerAppPath, val);
                                if (!htmlOk.IsMatch(html))
                                    html = string.Format("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>{0}</body></html>", html);
                                var chunk = CreateHtmlAltChunk(doc, html);
                                // The altChunk replaces the paragraph holding the Begin run, and
                                // only when that paragraph sits directly under Body.
                                if (startchar.Parent.Parent is Body)
                                {
                                    startchar.Parent.InsertAfterSelf(chunk);
                                    startchar.Parent.Remove();
                                }
                            }
                            else if (ImageField != null && ImageField.IndexOf(fname) >= 0)
                            {
                                string imageFilename = val;
                                if (ImagePathCal != null)
                                {
                                    imageFilename = ImagePathCal(fname, imageFilename);
                                }
                                if (System.IO.File.Exists(imageFilename))
                                {
                                    var drawing = CreateImage(doc, imageFilename, 100, 100);
                                    // The picture run goes right after the Separate run, where the
                                    // field's result would otherwise show.
                                    separatorchar.Parent.InsertAfterSelf(new Run(drawing));

                                    // Removes the field's markers and code pieces as elements,
                                    // which leaves their runs empty, and removes the End run and
                                    // the cached-value run outright. Only the inserted run is left
                                    // to show. The PreviousSibling removal relies on the search
                                    // step, which only chose a value run that has a previous
                                    // sibling.
                                    startchar.Remove();
                                    docPropertyCode.Remove();
                                    fieldStr.Remove();
                                    mergeFormat.Remove();
                                    cellValueRun.PreviousSibling().Remove();
                                    cellValueRun.Remove();
                                    separatorchar.Remove();
                                }
                            }
                            else
                            {
                                // Cloning the cached-value run keeps the formatting the template
                                // showed for the field's result.
                                var txt = (Run)cellValueRun.Clone();
                                txt.RemoveAllChildren<Text>();
                                CreateRunChild(txt, val);
                                separatorchar.Parent.InsertAfterSelf(txt);

                                startchar.Remove();
                                docPropertyCode.Remove();
                                fieldStr.Remove();
                                mergeFormat.Remove();
                                cellValueRun.PreviousSibling().Remove();
                                cellValueRun.Remove();
                                separatorchar.Remove();
                            }
                        }
                    }
                    // Resumes after the Separate run of this span.
                    i = j;
                }
            }
        }

        /// <summary>
        /// 更改单位自定义属性的显示数据
        /// </summary>
        private static void CheckFieldCode2(WordprocessingDocument doc, OpenXmlCompositeElement container,
            Func<string, string> returnValue, ReportFieldStyle flag, List<string> htmlField, List<string> ImageField,
            Func<string, string, string> ImagePathCal = null, string WebServerAppPath = null)
        {
            //开始符  
            var paragraphs = container.Descendants<Paragraph>().Where(p => p.Descendants<FieldCode>().Where(f =>
            {
                // Single-FieldCode pass: a paragraph qualifies when the text of any of its
                // FieldCodes yields, through extractName, a name starting with this flag's marker.
                if (!string.IsNullOrEmpty(f.Text))
                {
                    string field = extractName.Match(f.Text.Trim()).Groups["name"].Value.Trim();
                    return field.StartsWith(FiledStyleSpecCharMap[flag].ToString());
                }
                return false;
            }).Count() > 0).ToList();

            string fname, val;
            int i, j;
            FieldChar startchar, separatorchar;
            List<Run> runList;
            foreach (var paragraph in paragraphs)
            {
                runList = paragraph.Elements<Run>().ToList();
                for (i = 0; i < runList.Count; i++)
                {
                    startchar = runList[i].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Begin);
                    if (startchar == null)
                        continue;
                    separatorchar = null;
                    for (j = i + 1; j < runList.Count; j++)
                    {
                        separatorchar = runList[j].ChildElements.OfType<FieldChar>().FirstOrDefault(item => item.FieldCharType == FieldCharValues.Separate);
                        if (separatorchar != null)
                            break;
                    }
                    if (separatorchar == null)
                        break;

                    // Only the first FieldCode in a span that matches extractName is used. The
                    // break after handling it ends work on that span, as do the early breaks for a
                    // null value, a missing image file or a paragraph that is not directly under
                    // Body.
                    for (int k = i + 1; k < j; k++)
                    {
                        var fieldCode = runList[k].OfType<FieldCode>().FirstOrDefault();
                        if (fieldCode != null && extractName.IsMatch(fieldCode.Text.Trim()))
                        {
                            fname = extractName.Match(fieldCode.Text.Trim()).Groups["name"].Value.Trim().TrimStart(FiledStyleSpecCharMap[flag]);

                            val = returnValue(fname);
                            if (val == null)
                                break;
                            if (htmlField != null && htmlField.IndexOf(fname) >= 0)
                            {

                                string html = ReplaceImgPath(WebServerAppPath, val);
                                if (!htmlOk.IsMatch(html))
                                    html = string.Format("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>{0}</body></html>", html);
                                var chunk = CreateHtmlAltChunk(doc, html);
                                // HTML needs the field's paragraph directly under Body; that whole
                                // paragraph is then replaced by the altChunk.
                                if (!(runList[k].Parent.Parent is Body))
                                    break;
                                runList[k].Parent.InsertAfterSelf(chunk);
                                runList[k].Parent.Remove();
                            }
                            else if (ImageField != null && ImageField.IndexOf(fname) >= 0)
                            {
                                string imageFilename = val;
                                if (ImagePathCal != null)
                                {
                                    imageFilename = ImagePathCal(fname, imageFilename);
                                }
                                if (!System.IO.File.Exists(imageFilename))
                                    break;
                                var drawing = CreateImage(doc, imageFilename, 100, 100);
                                // Image and text replacements both clear every run in the
                                // paragraph and leave a single run, so any other content in that
                                // paragraph, including other fields, is dropped.
                                paragraph.RemoveAllChildren<Run>();
                                paragraph.AppendChild(new Run(drawing));
                            }
                            else
                            {
                                // The clone of the FieldCode run keeps its run properties. Its
                                // Text and FieldCode children are removed before the value is
                                // written into it.
                                var txt = (Run)runList[k].Clone();
                                txt.RemoveAllChildren<Text>();
                                txt.RemoveAllChildren<FieldCode>();
                                CreateRunChild(txt, val);

                                paragraph.RemoveAllChildren<Run>();
                                paragraph.AppendChild(txt);
                            }

                            break;
                        }
                    }
                    // Resumes after the Separate run; runList still lists the runs captured before
                    // any removal.
                    i = j;
                }
            }
        }

        /// <summary>
        /// 更改单位自定义属性的显示数据
        /// </summary>
        private static void UpdateCustormPropertyOwnerDisplay(WordprocessingDocument doc, OpenXmlCompositeElement container,
            DataRow dr, ReportFieldStyle flag, List<ReportField> htmlimageField = null, Func<string, string, string> ImagePathCal = null, string WebServerAppPath = null)
        {
            // Html and image names lose their first character, because FileName holds the marker
            // while field names are compared after the marker is trimmed: a FileName of the marker
            // plus "Photo" matches field name "Photo". An empty FileName throws
            // ArgumentOutOfRangeException.
            List<string> htmlField = null, imageField = null;
            if (htmlimageField != null)
            {
                htmlField = htmlimageField.Where(item => item.FileType == ReportFiledDataType.ReportFiledType_Html).Select(item => item.FileName.Substring(1)).ToList();
                imageField = htmlimageField.Where(item => item.FileType == ReportFiledDataType.ReportFiledType_Image).Select(item => item.FileName.Substring(1)).ToList();
            }

            //合并域-查正域  
            CheckSimpleField(doc, container, (FieldName) =>
            {
                // The passes run SimpleField first, then split-run, then single-FieldCode, each
                // resolving names through this lookup. A name that is not a column of the row's
                // table yields null and the field stays. A column value is turned into a string,
                // so DBNull becomes empty text and still replaces the field.
                if (dr.Table.Columns.IndexOf(FieldName) >= 0)
                    return dr[FieldName].ToString();
                return null;
            }, flag, htmlField, imageField, ImagePathCal, WebServerAppPath);

            //运行域  
            CheckFieldCode1(doc, container, (FieldName) =>
            {
                if (dr.Table.Columns.IndexOf(FieldName) >= 0)
                    return dr[FieldName].ToString();
                return null;
            }, flag, htmlField, imageField, ImagePathCal, WebServerAppPath);

            //开始符  
            CheckFieldCode2(doc, container, (FieldName) =>
            {
                if (dr.Table.Columns.IndexOf(FieldName) >= 0)
                    return dr[FieldName].ToString();
                return null;
            }, flag, htmlField, imageField, ImagePathCal, WebServerAppPath);
        }

        private static void UpdateDetailRowFieldDisplay(WordprocessingDocument doc, TableRow row, DataRow dr, ReportFieldStyle flag, List<ReportField> htmlimageField = null, Func<string, string, string> ImagePathCall = null, System.Func<string, string> SysVarCal = null)
        {
            // Fills each cell of a cloned row on its own, data fields first and then system
            // variables, so only fields inside that row are touched.
            var list = row.Elements<TableCell>();

            foreach (var item in list)
            {
                UpdateCustormPropertyOwnerDisplay(doc, item, dr, flag, htmlimageField, ImagePathCall);
                UpdateCustormPropertyOwnerDisplayForSystemVar(doc, item, SysVarCal);
            }
        }

        private static void UpdateMasterFiledDisplay(WordprocessingDocument doc, DataRow dr, ReportFieldStyle flag, List<ReportField> htmlimageField = null, Func<string, string, string> ImagePathCall = null, System.Func<string, string> SysVarCal = null, string WebServerAppPath = null)
        {
            // Fills fields across the whole body, table cells included. Only Master-marked names
            // are resolved from the row, so Detail fields stay in place for the row cloning that
            // follows.
            UpdateCustormPropertyOwnerDisplay(doc, doc.MainDocumentPart.Document.Body, dr, flag, htmlimageField, ImagePathCall, WebServerAppPath);
            UpdateCustormPropertyOwnerDisplayForSystemVar(doc, doc.MainDocumentPart.Document.Body, SysVarCal);
        }

        /// <summary>
        /// 根据数据源数据生成word报表-仅支持主表以及单一主键明细表
        /// </summary>
        public static void MakeReport(string ReportTemplate, string ReportFileName, DataTable masterdata = null, List<ReportField> htmlorImageField = null, System.Func<string, string, string> imageFileNameCal = null, System.Func<string, string> SysVarCal = null, string WebServerAppPath = null, params DataTable[] detaildata)
        {
            // A missing template throws before anything is read or written.
            if (!File.Exists(ReportTemplate))
                throw new Exception(string.Format("指定的报表文件{0}不存在", ReportTemplate));

            // A trailing slash is cut so that joining it with a "~/..." source does not double it:
            // "/app/" with "~/img/a.png" gives "/app/img/a.png".
            if (!string.IsNullOrEmpty(WebServerAppPath) && WebServerAppPath.EndsWith("/"))
            {
                WebServerAppPath = WebServerAppPath.TrimEnd('/');
            }

            // The template is copied into a resizable MemoryStream and edited there, so the
            // template file itself is only read.
            byte[] templateBytes = File.ReadAllBytes(ReportTemplate);
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(templateBytes, 0, templateBytes.Length);
                // Disposing the document at the end of this block writes the edited package back
                // into stream. The file write below must come after that, or the output would hold
                // the unedited bytes.
                using (WordprocessingDocument document = WordprocessingDocument.Open(stream, true))
                {
                    //更新主窗体中的自定义属性
                    if (masterdata != null && masterdata.Rows.Count > 0)
                    {
                        // The html/image list is narrowed to fields whose Flag is Master, and only
                        // the first master row is used. System variables outside detail rows are
                        // filled only in this branch, so with no master rows they stay unfilled.
                        List<ReportField> masterImageorHtmlField = null;
                        if (htmlorImageField != null)
                        {
                            masterImageorHtmlField = htmlorImageField.Where(item => item.Flag == ReportFieldStyle.Master).ToList();
                        }
                        UpdateMasterFiledDisplay(document, masterdata.Rows[0], ReportFieldStyle.Master, masterImageorHtmlField, imageFileNameCal, SysVarCal, WebServerAppPath);
                    }

                    if (detaildata != null)
                    {
                        // A table is picked when any SimpleField or FieldCode in it names a
                        // Detail-marked property. A FieldCode without xml:space also counts when
                        // its raw text starts with the marker, which covers the bare name piece of
                        // the split-run layout.
                        var tables = document.MainDocumentPart.Document.Body.Descendants<Table>().Where(t =>
                                t.Descendants<SimpleField>().Where(s =>
                                {
                                    if (s.Instruction.HasValue)
                                    {
                                        string val = extractName.Match(s.Instruction.Value.Trim()).Groups["name"].Value.Trim();
                                        return val.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString());
                                    }
                                    return false;
                                }).Count() > 0 || t.Descendants<FieldCode>().Where(f =>
                                {
                                    if (string.IsNullOrWhiteSpace(f.Text))
                                        return false;

                                    if (f.Space == null)
                                    {
                                        if (f.Text.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString()))
                                            return true;
                                    }
                                    string val = extractName.Match(f.Text.Trim()).Groups["name"].Value.Trim();
                                    return val.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString());
                                }).Count() > 0);
                        foreach (var table in tables)
                        {
                            // Within each table, only the first cell holding a Detail field
                            // decides both the template row and the data source.
                            var cell = table.Descendants<TableCell>().Where(c =>
                                c.Descendants<SimpleField>().Where(s =>
                                {
                                    if (s.Instruction.HasValue)
                                    {
                                        string val = extractName.Match(s.Instruction.Value.Trim()).Groups["name"].Value.Trim();
                                        return val.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString());
                                    }
                                    return false;
                                }).Count() > 0 || c.Descendants<FieldCode>().Where(f =>
                                {
                                    if (string.IsNullOrWhiteSpace(f.Text))
                                        return false;

                                    if (f.Space == null)
                                    {
                                        if (f.Text.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString()))
                                            return true;
                                    }
                                    string val = extractName.Match(f.Text.Trim()).Groups["name"].Value.Trim();
                                    return val.StartsWith(FiledStyleSpecCharMap[ReportFieldStyle.Detail].ToString());
                                }).Count() > 0).FirstOrDefault();
                            if (cell != null)
                            {
                                string fieldName = GetCellFieldName(cell, ReportFieldStyle.Detail);
                                if (!string.IsNullOrEmpty(fieldName))
                                {
                                    DataTable dt = null;
                                    // The first non-null DataTable with a column named after that
                                    // field becomes the row source. If no table has such a column,
                                    // the Word table is left as it is.
                                    foreach (DataTable dtt in detaildata)
                                    {
                                        if (dtt != null && dtt.Columns.IndexOf(fieldName) >= 0)
                                        {
                                            dt = dtt;
                                            break;
                                        }
                                    }
                                    if (dt != null)
                                    {
                                        // The template row is the one holding the first detail
                                        // cell; the cast requires that cell's parent to be a
                                        // TableRow.
                                        var sampleRow = (TableRow)cell.Parent;
                                        List<ReportField> DetailimageOrhtmlField = null;
                                        if (htmlorImageField != null)
                                        {
                                            DetailimageOrhtmlField = htmlorImageField.Where(item => item.Flag == ReportFieldStyle.Detail).ToList();
                                        }
                                        foreach (DataRow dr in dt.Rows)
                                        {
                                            // Each data row gets a clone inserted before the
                                            // template, so output rows follow DataTable order, and
                                            // the template is removed afterwards. Three data rows
                                            // leave three filled rows where the template was; an
                                            // empty DataTable just removes the template row.
                                            var rowT = (TableRow)sampleRow.Clone();
                                            table.InsertBefore(rowT, sampleRow);
                                            UpdateDetailRowFieldDisplay(document, rowT, dr, ReportFieldStyle.Detail, DetailimageOrhtmlField, imageFileNameCal, SysVarCal);
                                        }
                                        sampleRow.Remove();
                                    }
                                }
                            }
                        }
                    }
                }

                // FileMode.Create overwrites any existing report, and WriteTo copies the whole
                // buffer whatever the stream's current position.
                using (FileStream reportFile = new FileStream(ReportFileName, FileMode.Create, FileAccess.Write))
                {
                    stream.WriteTo(reportFile);
                }
            }
        }

        public static void ProtectDocument(WordprocessingDocument wordprocessingDocument)
        {
            // With no settings part nothing happens. An existing DocumentProtection keeps its edit
            // mode and hash and only has enforcement switched on; otherwise a new comments-only
            // protection element with fixed hash parameters is appended to the settings.
            if (wordprocessingDocument == null)
                throw new ArgumentNullException("wordprocessingDocument");

            // Protect the document.   
            var settings = wordprocessingDocument.MainDocumentPart.GetPartsOfType<DocumentSettingsPart>().FirstOrDefault();
            if (settings != null)
            {
                var docProtection = settings.Settings.Elements<DocumentProtection>().FirstOrDefault();
                if (docProtection != null)
                {
                    docProtection.Enforcement = true;
                }
                else
                {
                    // edit="comments"  
                    docProtection = new DocumentProtection()
                    {
                        Edit = DocumentProtectionValues.Comments,
                        Enforcement = true,
                        CryptographicProviderType = CryptProviderValues.RsaFull,
                        CryptographicAlgorithmClass = CryptAlgorithmClassValues.Hash,
                        CryptographicAlgorithmType = CryptAlgorithmValues.TypeAny,
                        CryptographicAlgorithmSid = 4,
                        CryptographicSpinCount = 100000U,
                        Hash = "<protection-hash>",
                        Salt = "<protection-salt>"
                    };
                    settings.Settings.Append(docProtection);
                }
            }
        }

        public static void UnprotectDocument(WordprocessingDocument wordprocessingDocument)
        {
            // Removes the first DocumentProtection in settings, if there is one, then strips every
            // permission range start and end marker from the body.
            if (wordprocessingDocument == null)
                throw new ArgumentNullException("wordprocessingDocument");

            var settings = wordprocessingDocument.MainDocumentPart.GetPartsOfType<DocumentSettingsPart>().FirstOrDefault();
            if (settings != null)
            {
                var docProtection = settings.Settings.Elements<DocumentProtection>().FirstOrDefault();

                if (docProtection != null)
                {
                    docProtection.Remove();
                }
            }

            // Markers are gathered into a list before any removal, because detaching nodes while
            // walking Descendants would disturb the walk. The Contains checks skip duplicates, and
            // the Parent test skips items already detached.
            var removelist = new List<OpenXmlLeafElement>();
            foreach (var p in wordprocessingDocument.MainDocumentPart.Document.Body.Descendants<PermStart>())
            {
                if (!removelist.Contains(p))
                    removelist.Add(p);
            }
            foreach (var p in wordprocessingDocument.MainDocumentPart.Document.Body.Descendants<PermEnd>())
            {
                if (!removelist.Contains(p))
                    removelist.Add(p);
            }

            foreach (OpenXmlLeafElement item in removelist)
            {
                if (item.Parent != null)
                    item.Remove();
            }
        }

        private static Text CreateText(string text)
        {
            return new Text(text);
        }

        public static AltChunk CreateHtmlAltChunk(WordprocessingDocument wordprocessingDocument, string Html)
        {
            // Adds a new HTML import part on every call and writes Html into it through a
            // StreamWriter, which encodes UTF-8 by default, matching the charset the fill passes
            // declare. The returned AltChunk only points at the part by relationship id, so the
            // caller still has to place it in the body.
            var altchunkIdpart = wordprocessingDocument.MainDocumentPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Html);
            var altid = wordprocessingDocument.MainDocumentPart.GetIdOfPart(altchunkIdpart);
            using (var str = altchunkIdpart.GetStream(FileMode.Create, FileAccess.Write))
            {
                using (var sw = new System.IO.StreamWriter(str))
                {
                    sw.Write(Html);
                }
            }
            return new AltChunk { Id = altid };
        }

        /// <summary>  创建图片 </summary>
        private static Drawing CreateImage(WordprocessingDocument wordprocessingDocument, string imageFilename, int width, int height)
        {
            // Width and height are taken as pixels at 96 DPI: the 100x100 that the fill passes use
            // becomes 952500 EMU each way.
            int cx = Pixel2EMU(width, 96);//96  DPI
            int cy = Pixel2EMU(height, 96);//96 DPI
            string p;
            // The content type comes from the extension as Path.GetExtension returns it, compared
            // case-sensitively, so ".PNG" or any unlisted extension falls to the default branch.
            switch (Path.GetExtension(imageFilename))
            {
                case ".tiff":
                case ".tif":
                    p = "image/tif";
                    break;
                case ".png":
                case ".bmp":
                    p = "image/png";
                    break;
                case ".jpg":
                    p = "image/jpg";
                    break;
                case ".jpeg":
                    p = "image/jpeg";
                    break;
                case ".gif":
                    p = "image/gif";
                    break;
                default:
                    p = "image/jpg";
                    break;
            }
            // Each call adds a new image part, even for a file already embedded by an earlier
            // field.
            var imagePart = wordprocessingDocument.MainDocumentPart.AddImagePart(p);
            // FileMode.Open throws if the file is gone after the caller's File.Exists check;
            // FeedData copies the whole stream into the image part.
            using (FileStream stream = new FileStream(imageFilename, FileMode.Open))
            {
                stream.Position = 0;
                imagePart.FeedData(stream);
            }
            // This relationship id is what the Blip's Embed attribute uses to reach the image
            // part.
            var id = wordprocessingDocument.MainDocumentPart.GetIdOfPart(imagePart);
            // Inline drawing with cx/cy set in both the extent and the shape transform, the
            // picture stretched to fill that box, and zero effect extents and wrap distances.
            return new Drawing
                        (
                            new DW.Inline
                               (
                                   new DW.Extent { Cx = cx, Cy = cy },
                                   new DW.EffectExtent() { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                                   new DW.DocProperties() { Id = (UInt32Value)1U, Name = "Picture 1" },
                                   new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks() { NoChangeAspect = true }),
                                   new A.Graphic
                                       (
                                           new A.GraphicData(new PIC.Picture
                                                            (
                                                                new PIC.NonVisualPictureProperties
                                                                    (
                                                                        new PIC.NonVisualDrawingProperties() { Id = (UInt32Value)0U, Name = "New Bitmap Image.jpg" },
                                                                        new PIC.NonVisualPictureDrawingProperties()
                                                                    ),
                                                                    new PIC.BlipFill
                                                                        (
                                                                            new A.Blip
                                                                                (
                                                                                    new A.BlipExtensionList
                                                                                        (
                                                                                            new A.BlipExtension { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" }
                                                                                        )
                                                                                )
                                                                            { Embed = id, CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print },
                                                                                new A.Stretch(new A.FillRectangle())
                                                                        ),
                                                                    new PIC.ShapeProperties
                                                                        (
                                                                            new A.Transform2D
                                                                                (
                                                                                    new A.Offset { X = 0L, Y = 0L },
                                                                                    new A.Extents { Cx = cx, Cy = cy }
                                                                                ),
                                                                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }
                                                                        )
                                                        )
                                                    )
                                                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }
                                         )
                                   )
                              {
                                  DistanceFromTop = (UInt32Value)0U,
                                  DistanceFromBottom = (UInt32Value)0U,
                                  DistanceFromLeft = (UInt32Value)0U,
                                  DistanceFromRight = (UInt32Value)0U
                              }
                );
        }
    }
}
