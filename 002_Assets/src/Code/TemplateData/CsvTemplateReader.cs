/*
 * Load finds a TextAsset under Resources/Templates by name, wraps it in a CsvReader with headers,
 * and passes the reader to the subclass's OnCsvRead. The reader is disposed afterwards.
 */
using System;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

namespace Code.TemplateData
{
    /// <summary>
    /// 模板表的读取基类: 表格放在 Resources/Templates/ 下, 第一行是列名
    /// </summary>
    public abstract class CsvTemplateReader
    {
        public void Load(string name)
        {
            var asset = Resources.Load<TextAsset>("Templates/" + name);
            if (asset == null)
            {
                // A missing table throws here rather than leaving the manager silently empty.
                throw new InvalidOperationException("template table not found: Templates/" + name);
            }

            using (var reader = new CsvReader(new StringReader(asset.text), true))
            {
                OnCsvRead(reader);
            }
        }

        protected abstract void OnCsvRead(CsvReader reader);
    }
}
