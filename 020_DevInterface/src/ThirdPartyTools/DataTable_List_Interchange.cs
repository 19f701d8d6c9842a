/*
 * Converts between lists of objects and DataTable through reflection on public properties. The two
 * list-to-table methods map each property to a column of the same name, storing Nullable<T>
 * property types as their underlying type. DataTableToList goes the other way: it copies each
 * column into the property whose name it matches and leaves other properties at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ThirdPartyTools
{
    public static class DataTable_List_Interchange
    {
        /// <summary>    
        /// 利用反射將List<>資料集轉成DataTable。    
        /// </summary>    
        /// <param name="items">List<>集合</param>    
        /// <returns>轉換後的DataTable。</returns>    
        public static DataTable ToDataTable<T>(List<T> items)
        {
            // Columns come from the declared type T, so properties that exist only on a subclass
            // of an item are not copied; a list with no items still gives a table with all
            // columns.
            DataTable dataTable = new DataTable(typeof(T).Name);
            //Get all the properties  
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {
                //Setting column names as Property names  
                Type type = (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)) ? Nullable.GetUnderlyingType(prop.PropertyType) : prop.PropertyType;
                dataTable.Columns.Add(prop.Name, type);
            }
            foreach (T item in items)
            {
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows  
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>        
        /// 將集合類轉換成DataTable        
        /// </summary>        
        /// <param name="ListValue">集合</param>        
        /// <returns>DataTable</returns>        
        public static DataTable ListToDataTable<TResult>(this IEnumerable<TResult> ListValue) where TResult : class, new()
        {
            DataTable DataTableValue = new DataTable();

            PropertyInfo[] propertyInfo = null;
            // Columns are taken from the runtime type of the first item, so an empty sequence
            // gives a table with no columns and no rows.
            foreach (TResult item in ListValue)
            {
                if (DataTableValue.Columns.Count == 0)
                {                    
                    //Get all the properties  
                    propertyInfo = item.GetType().GetProperties();
                    foreach (PropertyInfo prop in propertyInfo)
                    {//Setting column names as Property names  
                        DataTableValue.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                    }
                }

                DataRow dataRow = DataTableValue.NewRow();//创建行
                foreach (var prop in propertyInfo)
                {//給行里的每一列賦值
                    dataRow[prop.Name] = prop.GetValue(item, null) ?? DBNull.Value;
                }
                DataTableValue.Rows.Add(dataRow);
            }
            // AcceptChanges marks every added row Unchanged, so the returned table reports no
            // pending changes.
            DataTableValue.AcceptChanges();
            return DataTableValue;
        }

        /// <summary>        
        /// 轉换DataTable裡指定欄位對於類里指定屬性值        
        /// </summary>        
        /// <param name="DataTableValue"></param>        
        /// <returns>List実体</returns>        
        public static List<TResult> DataTableToList<TResult>(this DataTable DataTableValue) where TResult : class, new()
        {
            //定义集合               
            List<TResult> ObjA = new List<TResult>();

            Type OutType = typeof(TResult);
            //定义集合               
            List<PropertyInfo> OPropertyInfo = new List<PropertyInfo>();
            // Only properties whose name appears as a column are kept, so extra properties and
            // extra columns are both ignored.
            foreach (PropertyInfo CItem in OutType.GetProperties())
            {
                if (DataTableValue.Columns.IndexOf(CItem.Name) != -1)
                    OPropertyInfo.Add(CItem);
            }

            // 获取数据表中的每一行数据，并将转为TResult对象，最后以泛型列表形式返回_  
            foreach (DataRow FDrItem in DataTableValue.Rows)
            {
                var OutputReS = new TResult();
                //循环类实体属性集合               
                foreach (PropertyInfo FPropertyInfo in OPropertyInfo)
                {
                    // A DBNull cell leaves the property at the value set by TResult's constructor.
                    // Other cell values are assigned with no conversion, so their type must fit
                    // the property type or SetValue throws.
                    if (FDrItem[FPropertyInfo.Name] != DBNull.Value)
                        FPropertyInfo.SetValue(OutputReS, FDrItem[FPropertyInfo.Name], null);
                }
                ObjA.Add(OutputReS);
            }
            return ObjA;
        }
    }
}
