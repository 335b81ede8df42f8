/*
 * SQLite row holding one attribute string, keyed by ItemDB's Id.
 */
using System;


using SQLite;

namespace BrivoTia.Models.DB
{
    class AttribItemDB : ItemDB
    {
        public string Attribute { get; set; }
    }
}
