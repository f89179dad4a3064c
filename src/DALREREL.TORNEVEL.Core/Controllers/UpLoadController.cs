/*
 * Stores uploaded form files under the web root, deletes them again by relative path, and serves a
 * small one-cell Excel 97-2003 workbook in two response styles. Post and Delete both build a path
 * from the web root plus client input and pass it through IsUnderRoot before touching the disk, so
 * every file operation stays inside that root. Post returns the relative path that Delete later
 * accepts as its url argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using NPOI.HSSF.UserModel;

namespace DALREREL.TORNEVEL.Controllers
{
    [Route("api/[controller]/[action]")]
    public class UpLoadController : TORNEVELControllerBase
    {
        /// <summary>
        /// Web root used as the base for every saved, checked and deleted path.
        /// </summary>
        private readonly IHostingEnvironment _hostingEnvironment;

        public UpLoadController(IHostingEnvironment hostingEnvironment)
        {
            _hostingEnvironment = hostingEnvironment;
        }
        [HttpPost]
        [DisableRequestSizeLimit]//取消默认多大小限制
        public object Post(FileAttr action, IFormCollection formCollection)
        {
            object result = null;
            string webRootPath = _hostingEnvironment.WebRootPath;
            string contentRootPath = _hostingEnvironment.ContentRootPath;
            string folder = formCollection["folder"];

            FormFileCollection files = (FormFileCollection)formCollection.Files;
            foreach (IFormFile file in files)
            {
                //原文件名 
                string sourcePath = (string.IsNullOrEmpty(folder) ? "" : folder) + "/" + DateTime.Now.ToString("yyyy-MM-dd") + "/";
                string sourceFileName = file.FileName;
                string newFileName = Guid.NewGuid().ToString();
                //存储文件夹
                string savedPath = webRootPath + sourcePath;
                // Runs before the directory is created, so a folder value such as "../x" that
                // resolves outside the web root creates nothing and ends the request.
                if (!IsUnderRoot(webRootPath, savedPath))
                {
                    return BadRequest();
                }
                string fileExtensionName = System.IO.Path.GetExtension(sourceFileName);
                //上传的文件由网站根目录直接提供：不保存浏览器会当作网页或脚本打开的文件（html、xml、svg、js）
                if (new FileExtensionContentTypeProvider().TryGetContentType(sourceFileName, out string contentType) && (contentType.Contains("html") || contentType.EndsWith("xml") || contentType.EndsWith("javascript")))
                {
                    return BadRequest();
                }
                var directoryInfo = new DirectoryInfo(savedPath);
                if (!directoryInfo.Exists)
                {
                    // Create also builds any missing parent folders, such as the dated folder on
                    // the first upload of a day.
                    directoryInfo.Create();
                }

                using (FileStream fs = System.IO.File.Create(savedPath + newFileName + fileExtensionName))
                {
                    file.CopyTo(fs);
                    fs.Flush();
                }
                // Overwritten on each pass, so the response describes only the last file, and it
                // is null when no files were sent.
                result = new { FileName = newFileName + fileExtensionName,FileExtension= fileExtensionName, LocalFileName = sourcePath + newFileName + fileExtensionName };
            }
            return result;
        }
        [HttpDelete]
        public bool Delete(string url)
        {
            string webRootPath = _hostingEnvironment.WebRootPath;
            // The url is appended directly, so it needs a leading slash, as in the LocalFileName
            // that Post returns.
            string fileUrl = webRootPath + url;
            if (!IsUnderRoot(webRootPath, fileUrl))
            {
                return false;
            }
            // A file that does not exist still returns true; false comes only from a path outside
            // the root or a failed delete.
            if (System.IO.File.Exists(fileUrl))
            {
                try
                {
                    System.IO.File.Delete(fileUrl);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 下载模板
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public IActionResult DownLoad()
        {
            var excelBook = new HSSFWorkbook();

            //创建工作表
            var excelSheet = excelBook.CreateSheet("test");
            //创建行，索引从0开始，这个在excel2003是最大行数65536
            var row = excelSheet.CreateRow(0);
            //创建单元格
            var cell = row.CreateCell(0);
            //填充值
            cell.SetCellValue("哈哈哈");


            //文件流存储
            MemoryStream ms = new MemoryStream();
            excelBook.Write(ms);
            ms.Flush();
            // Rewinding is needed because Write leaves the stream at its end, and File would
            // otherwise send an empty body.
            ms.Position = 0;

            return File(ms, "application/vnd.ms-excel", "1111.xls");
        }

        [HttpGet]
        public HttpResponseMessage Export()
        {
            string fileName = ("asdfasdf") + ".xls";
            try
            {
                var excelBook = new HSSFWorkbook();

                //创建工作表
                var excelSheet = excelBook.CreateSheet("test");
                //创建行，索引从0开始，这个在excel2003是最大行数65536
                var row = excelSheet.CreateRow(0);
                //创建单元格
                var cell = row.CreateCell(0);
                //填充值
                cell.SetCellValue("哈哈哈");


                //文件流存储
                MemoryStream ms = new MemoryStream();
                excelBook.Write(ms);
                ms.Flush();
                ms.Position = 0;
                // Same workbook as DownLoad, but wrapped in a response message with an attachment
                // header; any exception while building it yields 204 No Content.
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                result.Content = new StreamContent(ms);
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = fileName
                };
                return result;
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.NoContent);
            }
        }
        private static bool IsUnderRoot(string root, string path)
        {
            // A separator is appended so a sibling such as "wwwroot2" does not pass the prefix
            // test for "wwwroot"; the comparison is ordinal, so it is case-sensitive.
            string fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullRoot, StringComparison.Ordinal);
        }
        public class FileAttr
        {
            public string ActionName { get; set; }
            public string BasePath { get; set; }
        }
    }
}
