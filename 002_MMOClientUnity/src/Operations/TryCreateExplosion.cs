/*
 * Asks the game server, through NetGame and with the reliable flag set, to explode a bullet item
 * at a point. The handler maps the server's success flag to the callback's result and keeps no
 * other state.
 */
using MMO.Common;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// The caster's client asks the game server to blow its bullet up at a point.
    /// </summary>
    public class TryCreateExplosion : MMO.Common.Operations.TryCreateExplosion
    {
        public class Handler : ClBaseOperationHandler<Request, Response>
        {
            NetGame m_game;

            public Handler(NetGame game)
                : base(new Request(), new Response())
            {
                m_game = game;
            }

            public override EOpRet OnStart()
            {
                if (!Response.m_bSuccess)
                {
                    return EOpRet.LOGIC_FAILED;
                }

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(NetGame game, string strBulletItemId, Vector3 vPos, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_bulletItemId = strBulletItemId;
            // The point is split into three float fields because ParamTable sends each public
            // Request field as one table entry.
            handler.Request.m_fPosX = vPos.x;
            handler.Request.m_fPosY = vPos.y;
            handler.Request.m_fPosZ = vPos.z;
            game.RequestOperation(MMO.Common.Operations.EType.TRY_CREATE_EXPLOSION, handler, callback, true);

            return handler;
        }
    }

}
