/*
 * Sends a store order id, its signature and the pack count to Rc for crediting. On a successful
 * answer the handler overwrites Rc.Golds with the server's figure. The callback receives the
 * result either way.
 */
using MMO.Common;
using MMO.Client.Unity.Reseption;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Credits a paid gold pack (store order and signature); on success the account's gold becomes
    /// the server's new total.
    /// </summary>
    public class Cl2Sv_BuyGolds : MMO.Common.Operations.Cl2Sv_BuyGolds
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
                // Golds is assigned, not added to. With 100 gold and a 50-gold pack the server
                // answers 150 and Golds becomes 150, so iCount is never added on the client.
                m_rc.Golds = Response.m_iGolds;

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(Rc rc, string orderId, string signature, int iCount, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_strOrder = orderId;
            handler.Request.m_strSignature = signature;
            handler.Request.m_iCount = iCount;
            rc.RequestOperation(MMO.Common.Operations.EType.CL2SV_BUY_GOLDS, handler, callback, true);

            return handler;
        }
    }

}
