/*
 * Serves the burn-area lookups on one SQLite connection, which the constructor takes from
 * DependencyService before it creates and seeds the six lookup tables. Each Get method reads the
 * first row that matches a key or a half-open range, and returns 0 when no row matches. The ids
 * chain: an age or weight gives its bracket id, that id gives a burn set id, and the set id with
 * an area id gives the percentage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SQLite;
using TBSACalc.Constants;
using TBSACalc.DAL.Models;
using Xamarin.Forms;

namespace TBSACalc.SQLite
{
    /// <summary>
    /// Reads the lookup tables on the platform's connection; a table that is empty is filled from
    /// its seed file first.
    /// </summary>
    public class SqlLiteHelper
    {
        private readonly SQLiteConnection database;

        public SqlLiteHelper()
        {
            database = DependencyService.Get<ISQLite>().GetConnection();
            Seed<LookUpBodyAge>(TBSAConstants.lookUpAgeTextFileName);
            Seed<LookupBodyArea>(TBSAConstants.lookupBodyAreaTextFileName);
            Seed<LookUpBodyWeight>(TBSAConstants.lookUpBodyWeightTextFileName);
            Seed<LookUpBurnAgeIndex>(TBSAConstants.lookUpBurnAgeIndexTextFileName);
            Seed<LookUpBurnSet>(TBSAConstants.lookUpBurnSetTextFileName);
            Seed<LookUpBurnWeightIndex>(TBSAConstants.lookUpBurnWeightIndexTextFileName);
        }

        /// <summary>
        /// Each line of the seed file is one row, its fields separated by commas in the order of
        /// the model's properties.
        /// </summary>
        private void Seed<T>(string fileName) where T : new()
        {
            // CreateTable comes before Count so that a fresh database has the table to count; if
            // any row is already there, the seed file is not read at all.
            database.CreateTable<T>();
            if (database.Table<T>().Count() > 0)
            { return; }

            TableMapping mapping = database.GetMapping<T>();
            List<T> rows = new List<T>();
            using (StreamReader reader = new StreamReader(Global.GetResourceStream(fileName)))
            {
                string line;
                // Reading stops at the first empty line as well as at the end of the file, so rows
                // after a blank line are never loaded.
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    string[] fields = line.Split(',');
                    T row = new T();
                    // Fields go to columns by position. Fields beyond the column count are
                    // ignored, and a line with fewer fields than columns throws when the index
                    // runs past them.
                    for (int i = 0; i < mapping.Columns.Length; i++)
                    {
                        TableMapping.Column column = mapping.Columns[i];
                        // Invariant culture makes a field such as 3.5 parse with its dot on any
                        // device culture.
                        column.SetValue(row, Convert.ChangeType(fields[i], column.ColumnType, CultureInfo.InvariantCulture));
                    }
                    rows.Add(row);
                }
            }
            database.InsertAll(rows);
        }

        public int GetAgeId(double age)
        {
            // The range includes its start but not its end, so with rows 0 to 1 and 1 to 5, an age
            // of 1 gives the second row's id.
            return database.Table<LookUpBodyAge>().FirstOrDefault(row => row.AgeStart <= age && age < row.AgeEnd)?.AgeId ?? 0;
        }

        public int GetWeightId(double weight)
        {
            return database.Table<LookUpBodyWeight>().FirstOrDefault(row => row.WeightStart <= weight && weight < row.WeightEnd)?.WeightId ?? 0;
        }

        public int GetBurnSetIdFromAgeIndex(int ageId)
        {
            return database.Table<LookUpBurnAgeIndex>().FirstOrDefault(row => row.BurnAgeId == ageId)?.BurnSetId ?? 0;
        }

        public int GetBurnSetIdFromWeightIndex(int weightId)
        {
            return database.Table<LookUpBurnWeightIndex>().FirstOrDefault(row => row.BurnWeightId == weightId)?.BurnSetId ?? 0;
        }

        public int GetBurntAreaId(string area)
        {
            return database.Table<LookupBodyArea>().FirstOrDefault(row => row.BodyArea == area)?.AreaId ?? 0;
        }

        public double GetBurntAreaPercentageValue(int burnAreaId, int burnSetId)
        {
            // Both ids must match the same row; otherwise the result is 0.
            return database.Table<LookUpBurnSet>().FirstOrDefault(row => row.BurnAreaId == burnAreaId && row.BurnSetId == burnSetId)?.BurnPercent ?? 0;
        }
    }
}
