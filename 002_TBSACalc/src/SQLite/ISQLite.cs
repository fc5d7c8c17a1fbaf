/*
 * Declares one method returning a SQLiteConnection; each implementation decides how it is created.
 */
using SQLite;

namespace TBSACalc.SQLite
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
