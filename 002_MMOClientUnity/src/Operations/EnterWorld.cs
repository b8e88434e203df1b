/*
 * Sends the connection token to the game server through NetGame and, on success, moves NetGame
 * into the WorldEntered state. A failed answer leaves the state as it was, and the callback gets
 * LOGIC_FAILED.
 */
using MMO.Common;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Enters the game server's world with the reception's connection token.
    /// </summary>
    public class EnterWorld : MMO.Common.Operations.EnterWorld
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
                // This is set inside OnStart, so the state has already changed when the caller's
                // callback runs with success.
                m_game.State = GameStates.GameState.WorldEntered;

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(NetGame game, string strToken, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_token = strToken;
            game.RequestOperation(MMO.Common.Operations.EType.ENTER_WORLD, handler, callback, true);

            return handler;
        }
    }

}
