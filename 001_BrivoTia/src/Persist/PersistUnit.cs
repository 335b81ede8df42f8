using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrivoTia.Persist
{

    /// <summary>
    /// Unit of persistence: header, lock data, field values and their schema.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PersistUnit
    {
        private Hashtable _fields = new Hashtable();
        private PersistUnit _ref;

        public PersistUnit()
        {
            FieldsInfo = new List<PersistFieldInfo>();
        }
        /// <summary>
        /// Tipo dell'oggetto nella collezione
        /// </summary>
        public PersistUnitType Type { get; set; }

        /// <summary>
        /// Stato attuale dell'oggetto persistente
        /// </summary>
        public PersistUnitStatus Status { get; set; }

        /// <summary>
        /// NOme unico dell'oggetto database
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Id univoco interno all'oggetto database
        /// </summary>
        public int Id { get; set; }
                
        /// <summary>
        /// Idreferenza ad un altro oggetto contenuto all'interno dello stesso database
        /// </summary>
        public int IdReference { get; set; }

        /// <summary>
        /// Referenza ad un altro oggetto contenuto all'interno dello stesso database
        /// </summary>
        public PersistUnit Reference
        {
            get { return _ref; }
            set
            {
                // Setting null keeps the previous IdReference.
                if (value!=null)
                    IdReference = value.Id;
                _ref = value;
            }
        }

        /// <summary>
        /// Indica se l'oggetto può venire lockato
        /// </summary>
        public bool Lockable { get; set; }
       
        /// <summary>
        /// Guid che identifica univocamente il commit su cui si basa l'oggetto database
        /// </summary>

        public Guid Uid { get; set; }

        /// <summary>
        /// Rappresenta la versione
        /// </summary>
        public string Version { get; set; }

       /// <summary>
       /// Username che ha lockato l'oggetto
       /// </summary>
        public string UserNameLock { get; set; }

        /// <summary>
        /// Macchina che ha lockato l'oggetto
        /// </summary>
        public string MachineNameLock { get; set; }

        /// <summary>
        /// Binary object di transito per la persist
        /// </summary>
        public byte[] Blob { get; set; }

        /// <summary>
        /// Indica al chiamante se l'oggetto richiede una transazione
        /// </summary>
        public bool UseTransaction { get; set; }

        /// <summary>
        /// Clona l'oggetto
        /// </summary>
        public PersistUnit Clone()
        {
            // The shallow copy shares Blob and Reference; only the field values and schema are
            // deep-copied through serialization.
            PersistUnit p = (PersistUnit)this.MemberwiseClone();
            p._fields = Serializzatore<Hashtable>.BinaryClone(_fields);
            p.FieldsInfo = Serializzatore<List<PersistFieldInfo>>.BinaryClone(FieldsInfo);

            return p;
        }

        /// <summary>
        /// Corrisponde al modello del database
        /// </summary>
        public List<PersistFieldInfo> FieldsInfo { get; set; }

        public DateTime LastMod { get; set; }

        /// <summary>
        /// Popola i dati persistiti attuali
        /// </summary>
        public Hashtable FieldsValue
        {
            get
            {
                return _fields;

            }
            set
            {
                _fields = value;
            }
        }
    }
}
