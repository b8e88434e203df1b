/*
 * Logs in through Rc. SendRequest copies credentials, device data, the login source as a byte and
 * a create-if-missing flag into a request. When the response arrives, OnStart copies the account
 * data into the shared Rc, only if the login type is LOGINED, and then tells Rc's listener. Any
 * other login type leaves Rc untouched, and success is returned either way.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Reseption;
using System;
using System.Collections.Generic;
using UnityEngine;
using StaticData;

namespace MMO.Client.Unity.Operations
{
    public class Login : MMO.Common.Operations.Login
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
                if (Response.m_eLoginType == ELoginType.LOGINED)
                {
                    m_rc.AccountId = Response.m_iAccontId;
                    m_rc.Token = Response.m_strConnectionToken;
                    // Going through the Golds setter raises Rc.OnGoldChanges when the amount
                    // differs from the one already held.
                    m_rc.Golds = Response.m_iGolds;
                    // A fresh list replaces any earlier one, so logging in again does not
                    // duplicate items.
                    m_rc.Items = new List<item>();
                    m_rc.Xp = Response.m_xp;
                    m_rc.UserName = Response.m_strUserName;
                    foreach(int iVehicleId in Response.m_vehicles.Keys)
                    {
                        item vehicleItem = new item();
                        vehicleItem.id = new Sql2Cs.Variant<int>(iVehicleId);
                        // Map values are boxed; a value that is not an int makes .Value throw.
                        // Example: entry 5 → 12 becomes an item with id 5 and vehicle_id 12.
                        vehicleItem.vehicle_id = new Sql2Cs.Variant<int>((Response.m_vehicles[iVehicleId] as int?).Value);
                        m_rc.Items.Add(vehicleItem);
                    }
                    
                    // Called last, so the listener already sees the new token, items and amounts
                    // on Rc.
                    m_rc.Listener.OnLogining(Response.m_iAccontId, Response.m_strConnectionToken);
                }

                return EOpRet.LOGIC_RET_SUCCESS;
            }
        }

        public static Handler SendRequest(Rc rc,
            string strLogin, 
            string strPassword, 
            string strEmail,
            string strDeviceId,
            string strDeviceInfo,
            ELoginFrom eFrom, 
            bool bCreateIfNotFound, 
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(rc);
            handler.Request.m_strLogin = strLogin;
            handler.Request.m_strPassword = strPassword;
            handler.Request.m_strEmail = strEmail;

            handler.Request.m_deviceId = strDeviceId;
            handler.Request.m_deviceInfo = strDeviceInfo;
            handler.Request.m_loginFrom = (byte)eFrom;
            handler.Request.m_bCreateIfNotFund = bCreateIfNotFound;
            // No reliable flag is passed, so Rc's bReliable default of false applies.
            rc.RequestOperation(MMO.Common.Operations.EType.LOGIN, handler, callback);

            return handler;
        }
    }

}
