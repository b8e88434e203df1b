/*
 * Reports a suspected cheat to the game server through NetGame, packing the item id, the cheat
 * kind as a byte and the position as three floats. The request is sent with the reliable flag off,
 * and its answer carries nothing to check.
 */
using MMO.Common;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Reports a suspected cheat of an item (e.g. a foreign tank moving too fast) to the game
    /// server.
    /// </summary>
    public class Cl2Sv_CheatsDetected : MMO.Common.Operations.CheatsDetected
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
                // The Response has no fields, so any answer that reaches OnStart counts as
                // success.
                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(NetGame game, string strItemId, ECheatType eType, Vector3 vPos, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = strItemId;
            // Request.m_cheatType is a byte, so ECheatType.Speed goes out as 1.
            handler.Request.m_cheatType = (byte)eType;
            handler.Request.m_fPosX = vPos.x;
            handler.Request.m_fPosY = vPos.y;
            handler.Request.m_fPosZ = vPos.z;
            game.RequestOperation(MMO.Common.Operations.EType.CL2SV_CHEATS_DETECTED, handler, callback, false);

            return handler;
        }
    }

}
