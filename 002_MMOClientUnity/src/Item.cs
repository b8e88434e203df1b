/*
 * Holds one server-world object's id, type, pose, state and property table. NetGame writes the
 * fields from server events, then raises the matching delegate if it is set. Team and Name read
 * the property table. The Request methods only send operations, and the results arrive later as
 * events.
 */
using System;
using System.Collections;
using MMO.Common;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// An object of the game server's world (a tank or a bullet) as this client knows it. NetGame
    /// updates it from the server's events and raises the matching delegates.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// These are plain delegate fields: assigning one replaces any earlier handler, and NetGame
        /// checks each for null before calling it.
        /// </summary>
        public Action<Item> Moved;
        /// <summary>
        /// Called with the new state first and the old state second.
        /// </summary>
        public Action<EItemStates, EItemStates> StateChanged;
        public Action<Item> Teleported;
        public Action<Item, string, object> PropertyChanged;
        /// <summary>
        /// Raised when the whole property set is replaced, and once as a deferred call after the
        /// item is added.
        /// </summary>
        public Action<Item> SetProperty;
        public Action<Item, Vector3> LookingTo;
        public Action<Item, bool> VisibilityChanged;
        public Action<Item, int, int> AddInteractor;
        public Action<Item, int> RemoveInteractor;
        public Action<Item> OnDestroy;

        public string Id
        {
            get;
            private set;
        }
        public EItemType Type
        {
            get;
            private set;
        }
        public bool IsMine
        {
            get;
            private set;
        }
        public NetGame Game
        {
            get;
            private set;
        }
        public Vector3 Position
        {
            get;
            set;
        }
        /// <summary>
        /// Degrees (yaw) for a tank, radians for a bullet: what each view reads.
        /// </summary>
        public float Rotation
        {
            get;
            set;
        }
        public EItemStates State
        {
            get;
            set;
        }
        public object UserData
        {
            get;
            set;
        }
        public Hashtable Property
        {
            get;
            set;
        }
        public int PropertyRevision
        {
            get;
            set;
        }
        public int Team
        {
            get
            {
                return IntProperty(ItemPropertiesName.Team);
            }
        }
        public string Name
        {
            get
            {
                // A Hashtable returns null for a missing key, so Name is null until the server
                // sends it.
                return Property[ItemPropertiesName.Name] as string;
            }
        }

        public Item(NetGame game, string strId, EItemType eType, bool bMine)
        {
            Game = game;
            Id = strId;
            Type = eType;
            IsMine = bMine;
            // Starts with an empty table, so property reads work before the server's set arrives.
            Property = new Hashtable();
        }

        public void RequestMove(Vector3 vTarget, Vector3 vControlls)
        {
            Operations.Move.SendRequest(Game, this, vTarget, vControlls);
        }

        public void RequestLookToPoint(Vector3 vPoint)
        {
            Operations.LookToPoint.SendRequest(Game, this, vPoint);
        }

        protected int IntProperty(string strName)
        {
            // A missing value, or one boxed as another type such as long, yields null and
            // therefore 0.
            int? iValue = Property[strName] as int?;
            return iValue ?? 0;
        }
    }
}
