/*
 * Asks the server to let an item pick up a scene object. SendRequest packs the item's id, its type
 * as a byte and the scene object's id, then sends through NetGame with the last flag true. OnStart
 * maps the response's m_bSuccess to LOGIC_FAILED or success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.World;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public class TryPickUp : MMO.Common.Operations.TryPickUp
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

        public static Handler SendRequest(NetGame game, Item item, ISceneObject sceneObject, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = item.Id;
            handler.Request.m_itemType = (byte)item.Type;
            // Only the object's id is sent; sceneObject must not be null.
            handler.Request.m_iSceneObjectId = sceneObject.Id;
            game.RequestOperation(MMO.Common.Operations.EType.TRY_PICK_UP, handler, callback, true);

            return handler;
        }
    }

}
