/*
 * Data sources share a name, string parameters and disposal; single sources return string values
 * by item, list sources index single ones.
 */
using System;
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public interface IBaseDataSource : IDisposable
    {
        Dictionary<string, string> Parameters { get; set; }
        string Name { get; set; }
    }

    public interface IDataSource : IBaseDataSource, IDisposable
    {
        string GetValue(string item);
    }

    public interface IListDataSource : IBaseDataSource, IDisposable
    {
        int Count { get; }
        IDataSource this[int index] { get; set; }
    }
}
