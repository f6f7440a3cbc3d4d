/*
 * Holds the wrapped SQLite connection and the flag showing that the shared lock is held.
 */
using System;
using SQLite;

namespace commerce
{
    public partial class DatabaseConnection : IDisposable
    {
        private bool lockReleased = false;
        private SQLiteConnection connection = null;
    }
}
