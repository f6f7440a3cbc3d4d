/*
 * Carries one database progress report for event handlers: Progress out of Total items done for
 * the named Table, set once by the constructor and read-only afterwards.
 */
using System;

namespace commerce.Util
{
    /// <summary>
    /// Resultado de progresso de base de dados
    /// </summary>
    public class DatabaseProgressEventArgs : EventArgs
    {
        public String Table
        {
            get; private set;
        }

        public int Progress
        {
            get; private set;
        }

        public int Total
        {
            get; private set;
        }

        public DatabaseProgressEventArgs(int progress, int total, string table)
        {
            Progress = progress;
            Total = total;
            Table = table;
        }
    }
}
