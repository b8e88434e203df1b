/*
 * Defines the event types and their data classes, and how an event is written and read. WriteData
 * flattens a data object with ParamTable and stamps its EDataType at key 255. ReadData reads that
 * key back, asks an IEventDataDb for the matching handler and lets it fill a new data object. The
 * caller then runs Exec, which passes that object to the handler's action.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MMO.Common.NetData
{
    /// <summary>
    /// Members are numbered from 1 in order, so KILL is 15 and GAME_END 16. The byte value is what
    /// travels, so inserting a member shifts every later value.
    /// </summary>
    public enum EDataType : byte
    {
        RC2CL_JOIN_GAME = 1,
        RC2CL_START_SALE,
        ITEM_ADDED,
        ITEM_REMOVED,
        ITEM_MOVED,
        ITEM_TELEPORTED,
        ITEM_LOOK,
        ITEM_STATE,
        ITEM_PROPERTY,
        ITEM_PROPERTIES,
        ITEM_VISIBILITY,
        ITEM_INTERACTOR_ADDED,
        ITEM_INTERACTOR_REMOVED,
        SCENE_OBJECT,
        KILL,
        GAME_END
    }

    /// <summary>
    /// Maps an event type to the handler that reads and runs it; null for a type it doesn't map.
    /// </summary>
    public interface IEventDataDb
    {
        IEventHandler Instance(EDataType type);
    }

    public interface IEventHandler
    {
        void Read(Dictionary<byte, object> parameters);
        void Exec();
    }

    /// <summary>
    /// Read must come before Exec. Exec on a new handler passes default(T), which is null for these
    /// classes, and each Read replaces the data from the previous one.
    /// </summary>
    public class EventHandler<T> : IEventHandler where T : new()
    {
        Action<T> m_action;
        T m_data;

        public EventHandler(Action<T> action)
        {
            m_action = action;
        }

        public void Read(Dictionary<byte, object> parameters)
        {
            m_data = ParamTable.FromTable<T>(parameters);
        }

        public void Exec()
        {
            m_action(m_data);
        }
    }

    public static class Data
    {
        /// <summary>
        /// The key under which an event's table carries its EDataType.
        /// </summary>
        public const byte TYPE_KEY = 255;

        public static Dictionary<byte, object> WriteData(EDataType type, object data)
        {
            Dictionary<byte, object> parameters = ParamTable.ToTable(data);
            // The type is stamped after the fields, so it wins over any field at index 255. For
            // example, a Kill event has its fields at keys 0 and 1 and the byte 15 at 255.
            parameters[TYPE_KEY] = (byte)type;
            return parameters;
        }

        public static IEventHandler ReadData(IEventDataDb db, Dictionary<byte, object> parameters)
        {
            object type;
            // The type must be a boxed byte, so an int 15 is rejected. A null table, a table
            // without key 255 and a non-byte type all give null.
            if (parameters == null || !parameters.TryGetValue(TYPE_KEY, out type) || !(type is byte))
            {
                return null;
            }
            // A type the db does not map gives null, which is returned without reading.
            IEventHandler handler = db.Instance((EDataType)(byte)type);
            if (handler != null)
            {
                // The whole table is read, type key included; for any T with fewer than 256
                // fields, Fill never looks at key 255.
                handler.Read(parameters);
            }
            return handler;
        }
    }

    public class Rc2Cl_JoinGame
    {
        public string m_host;
        public string m_levelName;
    }

    public class Rc2Cl_StartSale
    {
        public string m_saleToken;
        public int m_vehicleId;
    }

    /// <summary>
    /// Positions travel as float[3]; the rotation is what the item's view reads (radians for a
    /// bullet, degrees for a tank).
    /// </summary>
    public class ItemAdded
    {
        public string m_itemId;
        /// <summary>
        /// Holds an EItemType value as a byte.
        /// </summary>
        public byte m_itemType;
        public float[] m_pos;
        public float m_fRotation;
        public bool m_bMine;
        public Hashtable m_properties;
        public int m_iPropertyRevision;
        public int m_iBulletId;
        public string m_casterId;
    }

    public class ItemRemoved
    {
        public string m_itemId;
    }

    /// <summary>
    /// ITEM_MOVED and ITEM_TELEPORTED.
    /// </summary>
    public class ItemMoved
    {
        public string m_itemId;
        public float[] m_pos;
        public float m_fRotation;
    }

    public class ItemLook
    {
        public string m_itemId;
        public float[] m_point;
    }

    public class ItemState
    {
        public string m_itemId;
        public byte m_state;
    }

    public class ItemProperty
    {
        public string m_itemId;
        public string m_name;
        public object m_value;
    }

    public class ItemProperties
    {
        public string m_itemId;
        public Hashtable m_properties;
        public int m_iRevision;
    }

    public class ItemVisibility
    {
        public string m_itemId;
        public bool m_bVisible;
    }

    /// <summary>
    /// ITEM_INTERACTOR_ADDED and ITEM_INTERACTOR_REMOVED.
    /// </summary>
    public class ItemInteractor
    {
        public string m_itemId;
        public int m_iInteractorId;
        public int m_iInstanceId;
    }

    public class SceneObject
    {
        public int m_iId;
        public int m_iHp;
        public int m_iHpMax;
    }

    public class Kill
    {
        public string m_killer;
        public string m_target;
    }

    /// <summary>
    /// Gold and xp keyed by avatar id; the players as parallel arrays.
    /// </summary>
    public class GameEnd
    {
        public int m_iWinnerTeam;
        /// <summary>
        /// These are initialized so that a table lacking these keys leaves empty Hashtables, not
        /// null.
        /// </summary>
        public Hashtable m_arAddGolds = new Hashtable();
        public Hashtable m_arXp = new Hashtable();
        /// <summary>
        /// Index i of all four player arrays describes one player, so the arrays must have the same
        /// length.
        /// </summary>
        public string[] m_playerNames;
        public int[] m_playerTeams;
        public int[] m_playerKills;
        public int[] m_playerDeaths;
    }
}
