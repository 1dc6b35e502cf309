// Stand-in for the host platform's point data (TGS.BaseData), which is absent here: a point is a
// live view over one row of a well's point table, a point list a view over the whole table, and a
// curve list the well's log curves by name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace TGS.BaseData
{
    public enum StructType
    {
        well
    }

    public interface IPoint
    {
        double getDepth();
        /// <summary>A point over a copy of this point's row, outside the table.</summary>
        IPoint copyData();
        /// <summary>True only where the point's table has the column and it holds a number.</summary>
        bool tryGetNumerical(string field, out double value);
        object getValue(string field);
        /// <summary>Writes into the row; a column the table lacks is added to it first.</summary>
        void setValue(string field, object value);
    }

    public interface IDataList
    {
        DataTable getTable();
    }

    public interface IPointList
    {
        /// <summary>The points in table order.</summary>
        List<IPoint> getAllPoint();
        /// <summary>A list over a copy of the table.</summary>
        IDataList copyData();
        string getDepthCol();
    }

    public class SqlPointData : IPoint
    {
        private readonly string _depthCol;
        private readonly DataRow _row;
        private readonly IDataList _owner;
        private readonly StructType _type;

        public SqlPointData(string depthCol, DataRow row, IDataList owner, StructType type)
        {
            _depthCol = depthCol;
            _row = row;
            _owner = owner;
            _type = type;
        }

        public double getDepth() => Convert.ToDouble(_row[_depthCol], CultureInfo.InvariantCulture);

        public IPoint copyData()
        {
            DataRow copy = _row.Table.NewRow();
            copy.ItemArray = _row.ItemArray;
            return new SqlPointData(_depthCol, copy, _owner, _type);
        }

        public bool tryGetNumerical(string field, out double value)
        {
            value = 0;
            return _row.Table.Columns.Contains(field)
                && double.TryParse(Convert.ToString(_row[field], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public object getValue(string field) => _row.Table.Columns.Contains(field) ? _row[field] : null;

        public void setValue(string field, object value)
        {
            if (!_row.Table.Columns.Contains(field))
            {
                _row.Table.Columns.Add(field, value.GetType());
            }
            _row[field] = value;
        }
    }

    public class SqlPointList : IPointList, IDataList
    {
        private readonly DataTable _table;
        private readonly string _depthCol;

        public SqlPointList(DataTable table, string depthCol)
        {
            _table = table;
            _depthCol = depthCol;
        }

        public List<IPoint> getAllPoint()
        {
            return _table.Rows.Cast<DataRow>().Select(row => (IPoint)new SqlPointData(_depthCol, row, this, StructType.well)).ToList();
        }

        public IDataList copyData() => new SqlPointList(_table.Copy(), _depthCol);

        public string getDepthCol() => _depthCol;

        public DataTable getTable() => _table;
    }

    public interface ICurve
    {
        /// <summary>One value per depth sample; the curves of a well share their samples.</summary>
        double[] Values { get; }
    }

    public interface ICurveList
    {
        /// <summary>Null when the well has no curve of that name.</summary>
        ICurve getCurve(string name);
    }

    public class Curve : ICurve
    {
        public Curve(params double[] values)
        {
            Values = values;
        }

        public double[] Values { get; }
    }

    public class CurveList : Dictionary<string, ICurve>, ICurveList
    {
        public ICurve getCurve(string name) => TryGetValue(name, out ICurve curve) ? curve : null;
    }
}
