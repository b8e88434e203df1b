/*
 * Buys a vehicle through Rc. SendRequest packs the vehicle id, order id, signature and sale token
 * into a request and sends it with the last flag true. On a successful response, OnStart adds the
 * new item to Rc.Items and sets Rc.Golds to the server's new total. A failed purchase changes
 * nothing and still returns success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Reseption;
using System;
using UnityEngine;
using StaticData;

namespace MMO.Client.Unity.Operations
{
    public class TryBuyVehicle : MMO.Common.Operations.TryBuyVehicle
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
                // Rc.Items is only created by a LOGINED login; before that it is null and the Add
                // below would throw.
                if (Response.m_bSuccess)
                {
                    item _item = new item();
                    _item.id = new Sql2Cs.Variant<int>(Response.m_iItemId);
                    _item.vehicle_id = new Sql2Cs.Variant<int>(Response.m_iVehicleId);
                    m_rc.Items.Add(_item);
                    // The server's total replaces the local one rather than subtracting a price
                    // here, and the Golds setter raises OnGoldChanges when the amount differs.
                    m_rc.Golds = Response.m_iGolds;
                }

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(
            Rc rc,
            int iVehicleId,
            string orderId,
            string signature,
            string strSaleToken,
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_iVehicleId = iVehicleId;
            handler.Request.m_strOrder = orderId;
            // The signature is carried in the m_strTransaction field.
            handler.Request.m_strTransaction = signature;
            handler.Request.m_strSaleToken = strSaleToken;
            rc.RequestOperation(MMO.Common.Operations.EType.TRY_BUY_VEHICLE, handler, callback, true);

            return handler;
        }
    }

}
