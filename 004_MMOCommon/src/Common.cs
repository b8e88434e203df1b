/*
 * Holds the vocabulary that client and server operations share: result and return codes, the
 * IOperationHandler contract that OperationsManager drives, item and cheat type bytes, and item
 * property names. It also holds ParamTable, which writes and reads every request, response and
 * event by reflecting over public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace MMO.Common
{
    /// <summary>
    /// Result of an operation handler; SUCCESS is the same value as LOGIC_RET_SUCCESS.
    /// </summary>
    public enum EOpRet : byte
    {
        LOGIC_RET_SUCCESS = 0,
        SUCCESS = LOGIC_RET_SUCCESS,
        LOGIC_FAILED = 1
    }

    /// <summary>
    /// Transport-level answer of the server to an operation request.
    /// </summary>
    public enum ReturnCode : short
    {
        OK = 0,
        InvalidOperation = 1,
        InvalidParameters = 2
    }

    public interface IOperationHandler
    {
        object GetRequest();
        object GetResponse();
        EOpRet OnStart();
    }

    public enum EItemType : byte
    {
        Avatar = 1,
        Bullet = 2
    }

    public enum ECheatType : byte
    {
        Speed = 1
    }

    public static class ItemPropertiesName
    {
        public const string Name = "name";
        public const string VehicleId = "vehicleId";
        public const string Team = "team";
        public const string Hp = "hp";
        public const string HpMax = "hp.max";
        public const string MoveSpeed = "move_speed";
        public const string DamageMult = "damage_mult";
        public const string Kills = "kills";
        public const string Deaths = "deaths";
        public const string Xp = "xp";
        public const string Weapon = "weapon";
        public const string AltWeapon = "alt_weapon";
    }

    /// <summary>
    /// Turns a request, response or event (a class of public fields) into a parameter table and
    /// back. The key is the field's declaration index; enums travel as their number.
    /// </summary>
    public static class ParamTable
    {
        /// <summary>
        /// Only public instance fields take part. A field's index in this array is its wire key, so
        /// client and server must declare each class identically.
        /// </summary>
        static FieldInfo[] Fields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        public static Dictionary<byte, object> ToTable(object obj)
        {
            var table = new Dictionary<byte, object>();
            FieldInfo[] fields = Fields(obj.GetType());
            for (int i = 0; i < fields.Length; i++)
            {
                object value = fields[i].GetValue(obj);
                // An enum is sent as its underlying number; for example, ELoginType.VERSION_BAD
                // becomes the byte 2.
                if (value is Enum)
                {
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
                }
                table[(byte)i] = value;
            }
            return table;
        }

        public static void Fill(object obj, Dictionary<byte, object> table)
        {
            FieldInfo[] fields = Fields(obj.GetType());
            for (int i = 0; i < fields.Length; i++)
            {
                object value;
                // A null table or a missing key leaves the field as it was, so initializers such
                // as Login.Request.m_strProtocolId or GameEnd's empty Hashtables survive.
                if (table == null || !table.TryGetValue((byte)i, out value))
                {
                    continue;
                }
                Type type = fields[i].FieldType;
                if (value != null && type.IsEnum)
                {
                    // Enum.ToObject rebuilds the enum from its number, so the byte 2 becomes
                    // ELoginType.VERSION_BAD.
                    value = Enum.ToObject(type, value);
                }
                else if (value != null && type.IsPrimitive && value.GetType() != type)
                {
                    // A number that arrives as another primitive type, such as a long for an int
                    // field, is converted; Convert.ChangeType throws if it does not fit.
                    value = Convert.ChangeType(value, type);
                }
                fields[i].SetValue(obj, value);
            }
        }

        public static T FromTable<T>(Dictionary<byte, object> table) where T : new()
        {
            T obj = new T();
            Fill(obj, table);
            return obj;
        }
    }
}

namespace MMO.Common.Utils
{
    public static class String
    {
        /// <summary>
        /// SHA-256 of the UTF-8 text, as lower-case hex.
        /// </summary>
        public static string Hash(string strText)
        {
            byte[] hash = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(strText ?? ""));
            // Convert.ToHexString gives upper-case hex, so the result is lowered; it is always 64
            // characters.
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}

namespace MMO.Common.World
{
    public interface ISceneObject
    {
        int Id { get; }
    }
}
