/*
 * Declares each operation once for client and server: an EType code, an Operation subclass that
 * reports that code through Type, and nested Request and Response classes made of public fields.
 * ParamTable turns these fields into the keyed tables that travel, so a field's position sets its
 * key and both ends must declare every class the same way. Client classes derive from these
 * classes and fill in the Request of the matching nested type.
 */
using System.Collections;

namespace MMO.Common.Operations
{
    /// <summary>
    /// Members are numbered from 1 in order (LOGIN 1, ENTER_WORLD 13, CL2SV_CHEATS_DETECTED 15).
    /// OperationsManager sends the value as the byte op code, so inserting a member shifts every
    /// later code.
    /// </summary>
    public enum EType : byte
    {
        LOGIN = 1,
        GET_PROPERTIES,
        LOOK_TO_POINT,
        MOVE,
        TRY_ATTACK,
        TRY_BUY_VEHICLE,
        TRY_PICK_UP,
        GAME_REQUEST,
        CL2RC_START_REVARDED_ADS,
        CL2RC_FINISH_REVARDED_ADS,
        CL2RC_TRY_CHANGE_NAME,
        CL2SV_BUY_GOLDS,
        ENTER_WORLD,
        TRY_CREATE_EXPLOSION,
        CL2SV_CHEATS_DETECTED
    }

    /// <summary>
    /// LOGINED and SUCCESS are one value.
    /// </summary>
    public enum ELoginType : byte
    {
        /// <summary>
        /// Login.Response.m_eLoginType travels as this byte and is rebuilt with Enum.ToObject on
        /// arrival.
        /// </summary>
        LOGINED = 0,
        SUCCESS = LOGINED,
        LOGIN_OR_PASSWORD_INVALID = 1,
        VERSION_BAD = 2
    }

    /// <summary>
    /// An operation tells its type, so an operations manager can key its handlers on it.
    /// </summary>
    public abstract class Operation
    {
        /// <summary>
        /// OperationsManager.Register keys its table and waiting queue on this value, so two
        /// registered operations with the same Type replace each other.
        /// </summary>
        public abstract EType Type { get; }
    }

    public class Login : Operation
    {
        /// <summary>
        /// Every new Request carries this value through the m_strProtocolId initializer.
        /// </summary>
        public const string PROTOCOL_ID = "10";

        /// <summary>
        /// Request.m_loginFrom is a plain byte, so a caller casts one of these values into it.
        /// </summary>
        public enum ELoginFrom : byte
        {
            GC = 0,
            Passw = 1,
            Registration = 2
        }

        public override EType Type { get { return EType.LOGIN; } }

        public class Request
        {
            public string m_strLogin;
            public string m_strPassword;
            public string m_strEmail;
            public string m_deviceId;
            public string m_deviceInfo;
            public byte m_loginFrom;
            public bool m_bCreateIfNotFund;
            public string m_strProtocolId = PROTOCOL_ID;
        }

        public class Response
        {
            public ELoginType m_eLoginType;
            public int m_iAccontId;
            public string m_strConnectionToken;
            public int m_iGolds;
            /// <summary>
            /// This is initialized so that the response holds an empty table when the answer has no
            /// key for it.
            /// </summary>
            public Hashtable m_vehicles = new Hashtable();
            public int m_xp;
            public string m_strUserName;
        }
    }

    public class GetProperties : Operation
    {
        public override EType Type { get { return EType.GET_PROPERTIES; } }

        public class Request
        {
            public string m_itemId;
            public byte m_itemType;
            public int m_revision;
        }

        /// <summary>
        /// With no fields, ToTable gives an empty table and Fill sets nothing; LookToPoint, Move
        /// and CheatsDetected have responses of the same kind.
        /// </summary>
        public class Response
        {
        }
    }

    public class LookToPoint : Operation
    {
        public override EType Type { get { return EType.LOOK_TO_POINT; } }

        public class Request
        {
            public string m_itemId;
            public byte m_itemType;
            public float m_fTargetPosX;
            public float m_fTargetPosY;
            public float m_fTargetPosZ;
        }

        public class Response
        {
        }
    }

    public class Move : Operation
    {
        public override EType Type { get { return EType.MOVE; } }

        public class Request
        {
            public string m_itemId;
            public byte m_itemType;
            public float m_fTargetPosX;
            public float m_fTargetPosY;
            public float m_fTargetPosZ;
            public float m_fControllAxisX;
            public float m_fControllAxisY;
        }

        public class Response
        {
        }
    }

    public class TryAttack : Operation
    {
        public override EType Type { get { return EType.TRY_ATTACK; } }

        /// <summary>
        /// Vectors are split into separate x, y and z floats, each travelling as its own table
        /// entry.
        /// </summary>
        public class Request
        {
            public string m_itemId;
            public byte m_itemType;
            public float m_fSpawnPosX;
            public float m_fSpawnPosY;
            public float m_fSpawnPosZ;
            public float m_fSpawnDirX;
            public float m_fSpawnDirY;
            public float m_fSpawnDirZ;
            public int m_iWeaponId;
        }

        public class Response
        {
            public bool m_bSuccess;
        }
    }

    public class TryBuyVehicle : Operation
    {
        public override EType Type { get { return EType.TRY_BUY_VEHICLE; } }

        public class Request
        {
            public int m_iVehicleId;
            public string m_strOrder;
            public string m_strTransaction;
            public string m_strSaleToken;
        }

        public class Response
        {
            public bool m_bSuccess;
            public int m_iItemId;
            public int m_iVehicleId;
            public int m_iGolds;
        }
    }

    public class TryPickUp : Operation
    {
        public override EType Type { get { return EType.TRY_PICK_UP; } }

        public class Request
        {
            public string m_itemId;
            public byte m_itemType;
            /// <summary>
            /// This is an int scene object id, the kind of id that Destroyable and
            /// SceneObjectWrapper are keyed on.
            /// </summary>
            public int m_iSceneObjectId;
        }

        public class Response
        {
            public bool m_bSuccess;
        }
    }

    public class GameRequest : Operation
    {
        public override EType Type { get { return EType.GAME_REQUEST; } }

        public class Request
        {
            public int m_iVehicleId;
        }

        public class Response
        {
            public bool m_bSuccess;
        }
    }

    public class Cl2Rc_StartRevardedAds : Operation
    {
        public override EType Type { get { return EType.CL2RC_START_REVARDED_ADS; } }

        /// <summary>
        /// This Request is empty, so it goes out as an empty table.
        /// </summary>
        public class Request
        {
        }

        public class Response
        {
            public bool m_bSuccess;
            public string m_token;
        }
    }

    public class Cl2Rc_FinishRevardedAds : Operation
    {
        public override EType Type { get { return EType.CL2RC_FINISH_REVARDED_ADS; } }

        public class Request
        {
            public string m_token;
        }

        public class Response
        {
            public bool m_bSuccess;
            public int m_iGolds;
        }
    }

    public class Cl2Rc_TryChangeName : Operation
    {
        public override EType Type { get { return EType.CL2RC_TRY_CHANGE_NAME; } }

        public class Request
        {
            public string m_strName;
        }

        public class Response
        {
            /// <summary>
            /// The Response holds only a flag; on success the client keeps the name it sent.
            /// </summary>
            public bool m_bSuccess;
        }
    }

    public class Cl2Sv_BuyGolds : Operation
    {
        public override EType Type { get { return EType.CL2SV_BUY_GOLDS; } }

        public class Request
        {
            public string m_strOrder;
            public string m_strSignature;
            public int m_iCount;
        }

        public class Response
        {
            public bool m_bSuccess;
            /// <summary>
            /// The Cl2Sv_BuyGolds handler writes this value into Rc.Golds as it stands.
            /// </summary>
            public int m_iGolds;
        }
    }

    public class EnterWorld : Operation
    {
        public override EType Type { get { return EType.ENTER_WORLD; } }

        public class Request
        {
            public string m_token;
        }

        public class Response
        {
            public bool m_bSuccess;
            public string m_avatarId;
        }
    }

    public class TryCreateExplosion : Operation
    {
        public override EType Type { get { return EType.TRY_CREATE_EXPLOSION; } }

        public class Request
        {
            public string m_bulletItemId;
            public float m_fPosX;
            public float m_fPosY;
            public float m_fPosZ;
        }

        public class Response
        {
            public bool m_bSuccess;
        }
    }

    public class CheatsDetected : Operation
    {
        public override EType Type { get { return EType.CL2SV_CHEATS_DETECTED; } }

        public class Request
        {
            public string m_itemId;
            /// <summary>
            /// Holds an ECheatType value that the client casts to byte.
            /// </summary>
            public byte m_cheatType;
            public float m_fPosX;
            public float m_fPosY;
            public float m_fPosZ;
        }

        public class Response
        {
        }
    }
}
