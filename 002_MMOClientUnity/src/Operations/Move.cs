/*
 * Sends a move request for an item. SendRequest packs the item's id, its type as a byte, the full
 * target position and two control-axis values, then hands the request to NetGame with the last
 * flag false. OnStart ignores the response and always reports success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public class Move : MMO.Common.Operations.Move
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
                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(
            NetGame game, Item item, Vector3 vTarget, Vector3 vControlls,
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = item.Id;
            handler.Request.m_itemType = (byte)item.Type;
            handler.Request.m_fTargetPosX = vTarget.x;
            handler.Request.m_fTargetPosY = vTarget.y;
            handler.Request.m_fTargetPosZ = vTarget.z;
            // Only x and y of the control vector are sent. Example: (0.5, -1, 3) sends 0.5 and -1,
            // and the 3 is dropped.
            handler.Request.m_fControllAxisX = vControlls.x;
            handler.Request.m_fControllAxisY = vControlls.y;
            game.RequestOperation(MMO.Common.Operations.EType.MOVE, handler, callback, false);

            return handler;
        }
    }

}
