/*
 * Sends a new account name to Rc and copies it into Rc.UserName once the server confirms it. A
 * failed answer leaves UserName untouched, and the callback gets LOGIC_FAILED.
 */
using MMO.Common;
using MMO.Client.Unity.Reseption;
using System;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Renames the account; on success Rc.UserName takes the new name.
    /// </summary>
    public class Cl2Rc_TryChangeName : MMO.Common.Operations.Cl2Rc_TryChangeName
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
                // The name comes from the Request because the Response holds only the success
                // flag; the Request still holds what SendRequest stored in it.
                m_rc.UserName = Request.m_strName;

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(Rc rc, string strName, Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_strName = strName;
            rc.RequestOperation(MMO.Common.Operations.EType.CL2RC_TRY_CHANGE_NAME, handler, callback, true);

            return handler;
        }
    }

}
