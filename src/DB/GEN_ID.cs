/*
 * Keeps one long MAXID for each distinct NOME_TABELA string, which is the primary key.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class GEN_ID
    {
        [PrimaryKey]
        public String NOME_TABELA { get; set; }
        public long MAXID { get; set; }
    }
};
