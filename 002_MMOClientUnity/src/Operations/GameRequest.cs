/*
 * Sends the chosen vehicle id to Rc as a battle request. The handler only turns the server's
 * success flag into the callback's result and changes no client state.
 */
using MMO.Common;
using MMO.Client.Unity.Reseption;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Asks the reception for a battle with the chosen vehicle; the join event follows.
    /// </summary>
    public class GameRequest : MMO.Common.Operations.GameRequest
    {
        public class Handler : ClBaseOperationHandler<Request, Response>
        {
            Rc m_rc;

            public Handler(Rc rc)
                : base(new Request(), new Response())
            {
                m_rc = rc;
            }

            /// <summary>
            /// This runs only for an OK return code; a refused request still reaches the callback,
            /// as LOGIC_FAILED.
            /// </summary>
            public override EOpRet OnStart()
            {
                if (!Response.m_bSuccess)
                {
                    return EOpRet.LOGIC_FAILED;
                }

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(Rc rc, int iVehicleId, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_iVehicleId = iVehicleId;
            rc.RequestOperation(MMO.Common.Operations.EType.GAME_REQUEST, handler, callback, true);

            return handler;
        }
    }

}
