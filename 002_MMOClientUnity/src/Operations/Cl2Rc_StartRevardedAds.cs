/*
 * Requests a rewarded-video token from Rc. SendRequest queues an empty Request with the reliable
 * flag set and returns the handler; the caller reads its Response.m_token once the callback
 * reports success.
 */
using MMO.Common;
using MMO.Client.Unity.Reseption;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Asks the reception for a rewarded-video token (Response.m_token).
    /// </summary>
    public class Cl2Rc_StartRevardedAds : MMO.Common.Operations.Cl2Rc_StartRevardedAds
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
            /// Only the flag is checked here; m_token is left for the caller to read.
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

        public static Handler SendRequest(Rc rc, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            rc.RequestOperation(MMO.Common.Operations.EType.CL2RC_START_REVARDED_ADS, handler, callback, true);

            return handler;
        }
    }

}
