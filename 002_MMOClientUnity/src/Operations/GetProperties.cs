/*
 * Client side of the get-properties operation for one item. SendRequest copies the item's id, its
 * type as a byte and its property revision into a new request, then hands it to NetGame with the
 * last flag true, where the movement requests pass false. The handler's OnStart reads nothing from
 * the response and always returns success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public class GetProperties : MMO.Common.Operations.GetProperties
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

        public static Handler SendRequest(NetGame game, Item item, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = item.Id;
            handler.Request.m_itemType = (byte)item.Type;
            // The item's current property revision travels with the request, so the request
            // reflects the revision the client already holds.
            handler.Request.m_revision = item.PropertyRevision;
            game.RequestOperation(MMO.Common.Operations.EType.GET_PROPERTIES, handler, callback, true);

            return handler;
        }
    }

}
