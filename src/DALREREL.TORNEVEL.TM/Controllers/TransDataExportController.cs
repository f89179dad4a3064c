/*
 * Builds a legacy binary .xls receipt sheet or dispatch sheet for one plan node with NPOI and
 * returns it as a file download from a GET endpoint. ExportToExcel reads NodesSubType from the
 * request DTO and hands off to RecDataToExcel for 1 or SendDataToExcel for 2. Each builder calls
 * GetVVInfoDataList for the records and then lays out, in order, a title row, a location row, a
 * header row, one row per record, a totals row and a blank closing row. It returns the workbook in
 * a MemoryStream that has been rewound to the start. In both layouts the data columns come from a
 * table that pairs header text with a DTO property name read by reflection, so column widths and
 * merged ranges must stay in step with that table.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL;
using DALREREL.TORNEVEL.Controllers;
using NPOI.HSSF.UserModel;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.Util;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.TM.Application.Dtos;

namespace DALREREL.TORNEVEL.TM.Controllers
{
    /// <summary>
    /// The [action] token exposes the export as api/TransDataExport/ExportToExcel. The two builder
    /// methods are public but marked NonAction, so they do not become endpoints.
    /// </summary>
    [Route("api/[controller]/[action]")]
    public class TransDataExportController : TORNEVELControllerBase
    {
        /// <summary>
        /// Read-only source of transport records; only GetVVInfoDataList queries it.
        /// </summary>
        private readonly IRepository<PlanNodesTransData, Guid> _repository;

        public TransDataExportController(IRepository<PlanNodesTransData, Guid> repository)
        {
            _repository = repository;
        }
        /// <summary>
        /// 导出收发货单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public FileResult ExportToExcel(TransDataExportSearchDto input)
        {
            // The stream starts empty, so a NodesSubType other than 1 or 2, including null,
            // returns a zero-length file. The file name in that case still reads 发货单, because the
            // ternary below tests only for 1.
            MemoryStream stream = new MemoryStream();
            if (input.NodesSubType == 1)
            {
                stream = RecDataToExcel(input);
            }
            else if(input.NodesSubType == 2)
            {
                stream = SendDataToExcel(input);
            }
            // The MIME type and the .xls extension match the binary format that HSSFWorkbook
            // writes. For example, type 1 with section "A->B" downloads as 收货单（A->B）.xls.
            return File(stream, "application/vnd.ms-excel", string.Format("{0}单（{1}）.xls", (input.NodesSubType == 1 ? "收货" : "发货"), input.SectionName));
           
        }

        /// <summary>
        /// 收货单
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public MemoryStream RecDataToExcel(TransDataExportSearchDto input)
        {
            // Index of the first sheet row. rowCount starts here and is advanced after each block,
            // so each block lands on the next free row.
            int _int = 0;
            // Each entry pairs a header label with the name of a PlanNodesTransDataDto property,
            // and index 0 is the running number with no property. The data loop also branches on
            // the labels 涨亏吨, 发货时间 and 收货时间, so renaming them changes how those columns are
            // filled. A property name the DTO lacks makes GetProperty return null, and the row
            // loop then throws.
            Tuple<string, string>[] columns = new Tuple<string, string>[] {
                new Tuple<string, string>("序号", ""),
                new Tuple<string, string>("车船编号","VVCode"),
                new Tuple<string, string>("发货时间","SendTime"),
                new Tuple<string, string>("发货皮重","SendTare"),
                new Tuple<string, string>("发货毛重","SendGross"),
                new Tuple<string, string>("发货净重","SendSuttle"),
                new Tuple<string, string>("发货人","SendUserName"),
                new Tuple<string, string>("收货皮重","RecTare"),
                new Tuple<string, string>("收货毛重","RecGross"),
                new Tuple<string, string>("收货净重","RecSuttle"),
                new Tuple<string, string>("涨亏吨","Profit"),
                new Tuple<string, string>("收货时间","RecTime"),
                new Tuple<string, string>("收货人","ReceiveUserName"),
             
            };
            // Fetched once and used by both the data rows and the totals row, so the totals always
            // cover exactly the rows shown.
            IList<PlanNodesTransDataDto> list = GetVVInfoDataList(input);

            HSSFWorkbook workbook = new HSSFWorkbook();
            //定义sheet表
            HSSFSheet sheet = (HSSFSheet)workbook.CreateSheet("sheet1");
            //设置每列的宽度，单位为 1/256个字符
            sheet.SetColumnWidth(0, 1 * 256 * 6);
            sheet.SetColumnWidth(1, 15 * 256);
            sheet.SetColumnWidth(2, 15 * 256);
            sheet.SetColumnWidth(3, 12 * 256);
            sheet.SetColumnWidth(4, 12 * 256);
            sheet.SetColumnWidth(5, 12 * 256);
            sheet.SetColumnWidth(6, 15 * 256);
            sheet.SetColumnWidth(7, 12 * 256);
            sheet.SetColumnWidth(8, 12 * 256);
            sheet.SetColumnWidth(9, 12 * 256);
            sheet.SetColumnWidth(10, 12 * 256);
            sheet.SetColumnWidth(11, 15 * 256);
            sheet.SetColumnWidth(12, 15 * 256);


            //样式1
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            //夹住边框
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.WrapText = true;
            //设置边框颜色,数字为Excel中的颜色数值
            style.TopBorderColor = HSSFColor.Black.Index;
            style.BottomBorderColor = HSSFColor.Black.Index;
            style.LeftBorderColor = HSSFColor.Black.Index;
            style.RightBorderColor = HSSFColor.Black.Index;
            //居中
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            //设置字体
            HSSFFont sytle_font = (HSSFFont)workbook.CreateFont();
            sytle_font.Boldweight = (short)700;//（正常0，加粗700）
            sytle_font.FontName = "宋体";
            // Style 1, with this 20pt bold font, is applied only to the title cell. Every other
            // cell uses style 2 with 12pt regular text.
            sytle_font.FontHeightInPoints = 20;
            sytle_font.Color = HSSFColor.Black.Index;//字体颜色
            style.SetFont(sytle_font);

            //样式2
            HSSFCellStyle style2 = (HSSFCellStyle)workbook.CreateCellStyle();
            //设置边框,夹住边框
            style2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            // Wrapping lets long text, such as the totals strings, break onto new lines inside its
            // merged cells.
            style2.WrapText = true;
            //设置边框颜色,数字为Excel中的颜色数值
            style2.TopBorderColor = HSSFColor.Black.Index;
            style2.BottomBorderColor = HSSFColor.Black.Index;
            style2.LeftBorderColor = HSSFColor.Black.Index;
            style2.RightBorderColor = HSSFColor.Black.Index;
            //居中
            style2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style2.VerticalAlignment = VerticalAlignment.Center;

            HSSFFont sytle2_font = (HSSFFont)workbook.CreateFont();
            sytle2_font.Boldweight = (short)0;//（正常0，加粗700）
            sytle2_font.FontName = "宋体";
            sytle2_font.FontHeightInPoints = 12;
            sytle2_font.Color = HSSFColor.Black.Index;//字体颜色
            style2.SetFont(sytle2_font);

            int rowCount = _int;
            IRow row1 = sheet.CreateRow(rowCount);
            // NPOI row heights are in twentieths of a point, so 20 * 50 makes the title row 50
            // points tall for the 20pt font.
            row1.Height = 20 * 50;

            //第一行
            var rowN = row1.CreateCell(0);
            rowN.CellStyle = style; //居中加粗单元格
            rowN.SetCellValue(string.Format("收货单：{0}",input.SectionName));
            #region 合并
            // Only cell 0 exists in the title row. The merge spans columns 0 to columns.Length - 1
            // (0 to 12) so the title centres across the table. SetEnclosedBorderOfRegion draws the
            // outline because the other cells in the region have no style.
            NPOI.SS.Util.CellRangeAddress cur_region = new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columns.Length - 1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            rowCount++;
            //第二行
            IRow row2 = sheet.CreateRow(rowCount);
            // Every cell of the location row is created and styled before merging. This gives
            // unfilled cells borders and makes GetCell below return a cell rather than null.
            for (int i = 0; i < columns.Length; i++)
            {
                rowN = row2.CreateCell(i);
                rowN.CellStyle = style2; //居中单元格
            }
            #region 合并
            // Columns 3-6 take the departure place and columns 8-12 the arrival place. Values go
            // into the first cell of each range because a merged region displays its top-left
            // cell.
            cur_region = new NPOI.SS.Util.CellRangeAddress(1, 1, 3, 6);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            cur_region = new NPOI.SS.Util.CellRangeAddress(1, 1, 8, 12);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            row2.GetCell(2).SetCellValue("发货地：");
            // SectionName is expected in the form "from->to", so "A->B" puts A here and B below. A
            // name without "->" splits into one element and index [1] throws
            // IndexOutOfRangeException; a null name throws at the first Split.
            row2.GetCell(3).SetCellValue(input.SectionName.Split("->")[0]);
            row2.GetCell(7).SetCellValue("收货地：");
            row2.GetCell(8).SetCellValue(input.SectionName.Split("->")[1]);
            rowCount++;

            //第三行
            IRow row3 = sheet.CreateRow(rowCount);
            // Header row, written from the labels in columns.
            for (int i = 0; i < columns.Length; i++)
            {
                rowN = row3.CreateCell(i);
                rowN.CellStyle = style2; //居中单元格
                rowN.SetCellValue(columns[i].Item1);
            }
            rowCount++;
            // Data rows start right after the header (row 3), each at i + rowCount, and rowCount
            // is advanced only after the loop. Column 0 gets i + 1 as a numeric cell, numbering
            // rows 1, 2, 3 and so on.
            for (int i = 0; i < list.Count; i++)
            {
                var rows = sheet.CreateRow(i + rowCount);//创建新的一行
                var cells = rows.CreateCell(0);//创建cell
                cells.CellStyle = style2;
                cells.SetCellValue(i + 1);//序号
                for (int j = 1; j < columns.Length; j++)
                {
                    object value;
                    // 涨亏吨 has no property of its own and is computed as received net minus sent
                    // net. For example, RecSuttle 30 and SendSuttle 31 give -1.
                    if (columns[j].Item1 == "涨亏吨")
                    {
                        value = list[i].RecSuttle - list[i].SendSuttle ;
                    }else if (columns[j].Item1 == "发货时间" || columns[j].Item1 == "收货时间")
                    {
                        value = list[i].GetType().GetProperty(columns[j].Item2).GetValue(list[i], null);
                        // Keeps only the text before the first space of the value's string form,
                        // which drops the time part of a date-time that formats as date, space,
                        // time. A null value becomes an empty cell.
                        value = value== null? "": value.ToString().Split(" ")[0];
                    }
                    else
                    {
                        value = list[i].GetType().GetProperty(columns[j].Item2).GetValue(list[i], null);
                        // Null properties become empty strings so that the ToString call below
                        // always has an object to work on.
                        value = value == null ? "" : value;
                    }
                    cells = rows.CreateCell(j);
                    cells.CellStyle = style2;
                    // Every value, numbers included, is written as a text cell, so Excel treats
                    // these columns as text rather than numbers.
                    cells.SetCellValue(value.ToString());
                }
            }
            // rowCount now points at the row after the last record. With an empty list it stays at
            // 3, and the totals row follows the header directly.
            rowCount += list.Count;

            #region 合计
            IRow row4 = sheet.CreateRow(rowCount);
            var rowsCell = row4.CreateCell(0);
            rowsCell.CellStyle = style2;
            // The totals row continues the numbering, so 5 records make this 6.
            rowsCell.SetCellValue(list.Count+1);
            rowsCell = row4.CreateCell(1);
            rowsCell.CellStyle = style2;
            rowsCell.SetCellValue("合计：");
            rowsCell = row4.CreateCell(2);
            rowsCell.CellStyle = style2;
            // Sums run over the whole list, and each Sum gives 0 for an empty list. This text is
            // merged across columns 2-6, which sit under the send-side headers from 发货时间 to 发货人.
            rowsCell.SetCellValue($"发货：(皮：{list.Sum(x=>x.SendTare)} / 毛：{list.Sum(x=>x.SendGross)} / 净：{list.Sum(x=>x.SendSuttle)})");
            #region 合并
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount,rowCount, 2, 6);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            rowsCell = row4.CreateCell(7);
            rowsCell.CellStyle = style2;
            // Merged over columns 7-9, which sit under the received tare, gross and net headers.
            rowsCell.SetCellValue($"收货：(皮：{list.Sum(x => x.RecTare)} / 毛：{list.Sum(x => x.RecGross)} / 净：{list.Sum(x => x.RecSuttle)})");
            #region 合并
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount, rowCount, 7, 9);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            rowsCell = row4.CreateCell(10);
            rowsCell.CellStyle = style2;
            // Gain or loss is the received net total minus the sent net total; for example, 105
            // and 100 give 涨亏：5. It is merged over columns 10-12.
            rowsCell.SetCellValue($"涨亏：{list.Sum(x=>x.RecSuttle)- list.Sum(x => x.SendSuttle)}");
            #region 合并
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount, rowCount, 10, 12);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            #endregion

            rowCount ++;
            //第五行
            //重新创建行
            IRow row5 = sheet.CreateRow(rowCount);

            var row = row5.CreateCell(0);
            row.CellStyle = style2;
            #region 合并
            // The closing row is one empty bordered cell spanning all columns.
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount, rowCount, 0, columns.Length-1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion

            MemoryStream ms = new MemoryStream();
            // Writes the whole workbook into memory. Position is then reset to 0 so the FileResult
            // reads from the start; left at the end, the download would be empty.
            workbook.Write(ms);
            ms.Flush();
            ms.Position = 0;

            return ms;
        }
        

        /// <summary>
        /// 发货单
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public MemoryStream SendDataToExcel(TransDataExportSearchDto input)
        {
            int _int = 0;
            // Seven send-side columns. 发货时间 is the only label the data loop treats specially,
            // trimming it to the text before the first space, while every other column is copied
            // as-is.
            Tuple<string, string>[] columns = new Tuple<string, string>[] {
                new Tuple<string, string>("序号", ""),
                new Tuple<string, string>("车船编号","VVCode"),
                new Tuple<string, string>("发货皮重","SendTare"),
                new Tuple<string, string>("发货毛重","SendGross"),
                new Tuple<string, string>("发货净重","SendSuttle"),
                new Tuple<string, string>("发货时间","SendTime"),
                new Tuple<string, string>("发货人","SendUserName"),
             
            };
            IList<PlanNodesTransDataDto> list = GetVVInfoDataList(input);

            HSSFWorkbook workbook = new HSSFWorkbook();
            //定义sheet表
            HSSFSheet sheet = (HSSFSheet)workbook.CreateSheet("sheet1");
            //设置每列的宽度，单位为 1/256个字符
            sheet.SetColumnWidth(0, 1 * 256 * 6);
            // Widths for columns 0-6, one for each entry in columns.
            sheet.SetColumnWidth(1, 15 * 256);
            sheet.SetColumnWidth(2, 12 * 256);
            sheet.SetColumnWidth(3, 12 * 256);
            sheet.SetColumnWidth(4, 12 * 256);
            sheet.SetColumnWidth(5, 15 * 256);
            sheet.SetColumnWidth(6, 15 * 256);


            //样式1
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            //夹住边框
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.WrapText = true;
            //设置边框颜色,数字为Excel中的颜色数值
            style.TopBorderColor = HSSFColor.Black.Index;
            style.BottomBorderColor = HSSFColor.Black.Index;
            style.LeftBorderColor = HSSFColor.Black.Index;
            style.RightBorderColor = HSSFColor.Black.Index;
            //居中
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            //设置字体
            HSSFFont sytle_font = (HSSFFont)workbook.CreateFont();
            sytle_font.Boldweight = (short)700;//（正常0，加粗700）
            sytle_font.FontName = "宋体";
            sytle_font.FontHeightInPoints = 20;
            sytle_font.Color = HSSFColor.Black.Index;//字体颜色
            style.SetFont(sytle_font);

            //样式2
            HSSFCellStyle style2 = (HSSFCellStyle)workbook.CreateCellStyle();
            //设置边框,夹住边框
            style2.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style2.WrapText = true;
            //设置边框颜色,数字为Excel中的颜色数值
            style2.TopBorderColor = HSSFColor.Black.Index;
            style2.BottomBorderColor = HSSFColor.Black.Index;
            style2.LeftBorderColor = HSSFColor.Black.Index;
            style2.RightBorderColor = HSSFColor.Black.Index;
            //居中
            style2.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style2.VerticalAlignment = VerticalAlignment.Center;

            HSSFFont sytle2_font = (HSSFFont)workbook.CreateFont();
            sytle2_font.Boldweight = (short)0;//（正常0，加粗700）
            sytle2_font.FontName = "宋体";
            sytle2_font.FontHeightInPoints = 12;
            sytle2_font.Color = HSSFColor.Black.Index;//字体颜色
            style2.SetFont(sytle2_font);

            int rowCount = _int;
            IRow row1 = sheet.CreateRow(rowCount);
            row1.Height = 20 * 50;

            //第一行
            var rowN = row1.CreateCell(0);
            rowN.CellStyle = style; //居中加粗单元格
            rowN.SetCellValue(string.Format("发货单：{0}", input.SectionName));
            #region 合并
            NPOI.SS.Util.CellRangeAddress cur_region = new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columns.Length - 1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            rowCount++;
            //第二行
            IRow row2 = sheet.CreateRow(rowCount);
            for (int i = 0; i < columns.Length; i++)
            {
                rowN = row2.CreateCell(i);
                rowN.CellStyle = style2; //居中单元格
            }
            #region 合并
            // The departure label sits in column 1 and its value is merged over columns 2 to 6.
            // There is no arrival place, so only one range is merged.
            cur_region = new NPOI.SS.Util.CellRangeAddress(1, 1, 2, columns.Length-1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            row2.GetCell(1).SetCellValue("发货地：");
            // Only the part before "->" is read here, so a SectionName without "->" is shown whole
            // rather than throwing.
            row2.GetCell(2).SetCellValue(input.SectionName.Split("->")[0]);
            rowCount++;
            //第三行
            IRow row3 = sheet.CreateRow(rowCount);
            for (int i = 0; i < columns.Length; i++)
            {
                rowN = row3.CreateCell(i);
                rowN.CellStyle = style2; //居中单元格
                rowN.SetCellValue(columns[i].Item1);
            }
            rowCount++;
            // Same row placement and numbering as the receipt sheet: records start at row 3, in
            // the order GetVVInfoDataList returns them.
            for (int i = 0; i < list.Count; i++)
            {
                var rows = sheet.CreateRow(i + rowCount);//创建新的一行
                var cells = rows.CreateCell(0);//创建cell
                cells.CellStyle = style2;
                cells.SetCellValue(i + 1);//序号
                for (int j = 1; j < columns.Length; j++)
                {
                    object value;
                    if (columns[j].Item1 == "发货时间")
                    {
                        value = list[i].GetType().GetProperty(columns[j].Item2).GetValue(list[i], null);
                        value = value == null ? "" : value.ToString().Split(" ")[0];
                    }
                    else
                    {
                        value = list[i].GetType().GetProperty(columns[j].Item2).GetValue(list[i], null);
                        value = value == null ? "" : value;
                    }
                    cells = rows.CreateCell(j);
                    cells.CellStyle = style2;
                    cells.SetCellValue(value.ToString());
                }
            }
            rowCount += list.Count;

            #region 合计
            IRow row4 = sheet.CreateRow(rowCount);
            var rowsCell = row4.CreateCell(0);
            rowsCell.CellStyle = style2;
            rowsCell.SetCellValue(list.Count + 1);
            rowsCell = row4.CreateCell(1);
            rowsCell.CellStyle = style2;
            rowsCell.SetCellValue("合计：");
            rowsCell = row4.CreateCell(2);
            rowsCell.CellStyle = style2;
            // Send totals only, merged over columns 2-6, which sit under the tare, gross, net,
            // time and sender headers. An empty list shows 0 for each.
            rowsCell.SetCellValue($"皮：{list.Sum(x => x.SendTare)} / 毛：{list.Sum(x => x.SendGross)} / 净：{list.Sum(x => x.SendSuttle)}");
            #region 合并
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount, rowCount, 2, columns.Length-1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion
            #endregion
            rowCount++;
            //第五行
            //重新创建行
            IRow row5 = sheet.CreateRow(rowCount);

            var row = row5.CreateCell(0);
            row.CellStyle = style2;
            #region 合并
            // Empty bordered closing row spanning all seven columns.
            cur_region = new NPOI.SS.Util.CellRangeAddress(rowCount, rowCount, 0, columns.Length-1);
            sheet.AddMergedRegion(cur_region);
            sheet.SetEnclosedBorderOfRegion(cur_region, NPOI.SS.UserModel.BorderStyle.Thin, HSSFColor.Black.Index);
            #endregion

            MemoryStream ms = new MemoryStream();
            // Position is reset after writing so the FileResult streams the workbook from its
            // first byte.
            workbook.Write(ms);
            ms.Flush();
            ms.Position = 0;

            return ms;
        }
        /// <summary>
        /// 调度轨迹列表
        /// </summary>
        /// <returns></returns>
        private IList<PlanNodesTransDataDto> GetVVInfoDataList(TransDataExportSearchDto input)
        {
            // Records must match both the plan and the node id. AsNoTracking is used because the
            // entities are only read and mapped, never saved.
            var row = _repository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.TransNodeId == input.NodesSubId);
            // Receipt exports keep only rows whose DataState is 1; dispatch exports take every row
            // of the node.
            if (input.NodesSubType == 1)
            {
                row = row.Where(x => x.DataState == 1);
            }
            // Ordering by CreationTime fixes the row order, and with it the running numbers in the
            // sheet.
            row = row.OrderBy(x=>x.CreationTime);
            // ToList runs the query. The mapping then turns each entity into the DTO whose
            // property names the column tables refer to.
            List<PlanNodesTransData> list = row.ToList();
            return ObjectMapper.Map<IList<PlanNodesTransDataDto>>(list);
        }
    }

    #region 实体类         
    /// <summary>           
    /// 类:TransDataExportSearchDto
    /// 描述:数据拉取搜索Dto
    /// </summary>          
    public class TransDataExportSearchDto
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public Guid PlanId { get; set; }
        /// <summary>
        /// 节点ID
        /// </summary>
        public Guid NodesSubId { get; set; }
        /// <summary>
        /// 节点名字
        /// </summary>
        public string SectionName { get; set; }
        /// <summary>
        /// 节点类型
        /// </summary>
        public int? NodesSubType { get; set; }
    }
    #endregion
}
