/*
 * Base for SQLite-stored entities that carries a change-state flag and reaches the entity's
 * primary key by reflection, using the first property marked with PrimaryKeyAttribute.
 * GeneratePrimaryKey, the PrimaryKey property and GetHashCode all assume that property holds a
 * Guid. Equals compares every stored property of two instances of the same runtime type.
 */
using commerce.Infrastructure;
using commerce.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using commerce.Services.Messages;
using SQLite;
using System;
using System.Reflection;

namespace commerce
{
    /// <summary>
    /// ENTIDADE DE CONTROLE DE OBJETOS SQLITE
    /// </summary>
    public class SQLiteObject
    {
        /// <summary>
        /// Every new instance starts as New until code sets another state.
        /// </summary>
        private enuAttrib _StatusObject=enuAttrib.New;

        public enum enuAttrib { Normal, New, Modified, Removed, NewLocked, ModifiedLocked, RemovedLocked }

        /// <summary>
        /// ATRIBUTO ACAO
        /// </summary>
        [Indexed]
        public enuAttrib __ATTRIB__ { get => _StatusObject; set => _StatusObject = value; }

        public void GeneratePrimaryKey()
        {
            foreach (var prop in GetType().GetRuntimeProperties())
            {
                var attr = prop.GetCustomAttribute<PrimaryKeyAttribute>();
                if (attr != null)
                {
                    // An existing non-empty key is kept, so calling this twice assigns an id only
                    // once.
                    if ((Guid)prop.GetValue(this) != Guid.Empty)
                        break;
                    prop.SetValue(this, Database.GenId(this.GetType().Name));
                    break;
                }
            }
        }
        [Ignore]
        public Guid PrimaryKey
        {
            get
            {
                foreach (var prop in GetType().GetRuntimeProperties())
                {
                    var attr = prop.GetCustomAttribute<PrimaryKeyAttribute>();
                    if (attr != null)
                    {
                        return (Guid)prop.GetValue(this);
                    }
                }
                // An entity with no key property reads as Guid.Empty, and the setter then changes
                // nothing.
                return Guid.Empty;
            }
            set
            {
                foreach (var prop in GetType().GetRuntimeProperties())
                {
                    var attr = prop.GetCustomAttribute<PrimaryKeyAttribute>();
                    if (attr != null)
                    {
                        prop.SetValue(this, value);
                        break;
                    }
                }
            }
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() == this.GetType())
            {
                var tObj = (SQLiteObject)Convert.ChangeType(obj, GetType());
                foreach (var prop in GetType().GetRuntimeProperties())
                {
                    // Properties marked Ignore, such as PrimaryKey itself, are skipped, while
                    // __ATTRIB__ is compared, so two copies with equal data but states New and
                    // Modified are not equal.
                    var attr = prop.GetCustomAttribute<IgnoreAttribute>();
                    if (attr == null)
                        if (!Object.Equals(prop.GetValue(this), prop.GetValue(tObj)))
                            return false;
                }
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equal objects share the key property's value, so they hash alike even though only
            // the key feeds the hash.
            return PrimaryKey.GetHashCode();
        }
    }
}
