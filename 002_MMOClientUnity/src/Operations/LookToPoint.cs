/*
 * Asks the server to turn an item toward a world point. SendRequest copies the item's id, its type
 * as a byte and the target's three coordinates into a request and hands it to NetGame with the
 * last flag false. OnStart ignores the response and always reports success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public class LookToPoint : MMO.Common.Operations.LookToPoint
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
            NetGame game, 
            Item item, 
            Vector3 vTarget, 
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = item.Id;
            handler.Request.m_itemType = (byte)item.Type;
            handler.Request.m_fTargetPosX = vTarget.x;
            handler.Request.m_fTargetPosY = vTarget.y;
            handler.Request.m_fTargetPosZ = vTarget.z;
            // Last flag false, as in Move; GetProperties, TryAttack and TryPickUp pass true.
            game.RequestOperation(MMO.Common.Operations.EType.LOOK_TO_POINT, handler, callback, false);

            return handler;
        }
    }

}
