using MMO.Common;
using MMO.Client.Unity.Reseption;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Hands the rewarded-video token back; on success Response.m_iGolds is the server's new total,
    /// which the gift (Game.Gift, RewardDlg) moves into the account when it is opened.
    /// </summary>
    public class Cl2Rc_FinishRevardedAds : MMO.Common.Operations.Cl2Rc_FinishRevardedAds
    {
        public class Handler : ClBaseOperationHandler<Request, Response>
        {
            Rc m_rc;

            public Handler(Rc rc)
                : base(new Request(), new Response())
            {
                m_rc = rc;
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

        public static Handler SendRequest(Rc rc, string strToken, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_token = strToken;
            rc.RequestOperation(MMO.Common.Operations.EType.CL2RC_FINISH_REVARDED_ADS, handler, callback, true);

            return handler;
        }
    }

}
