/*
 * Requests an attack by an item with one weapon. SendRequest packs the item's id and type, the
 * weapon id, a spawn position taken from vTarget and a spawn direction taken from vDir, then sends
 * through NetGame with the last flag true. OnStart turns the response's m_bSuccess into
 * LOGIC_FAILED or success.
 */
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using System;
using UnityEngine;

namespace MMO.Client.Unity.Operations
{
    public class TryAttack : MMO.Common.Operations.TryAttack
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

        public static Handler SendRequest(
            NetGame game, 
            Item item, 
            int iWeaponId,
            Vector3 vTarget, 
            Vector3 vDir, 
            Action<MMO.Common.IOperationHandler, MMO.Common.EOpRet> callback = null)
        {
            Handler handler = new Handler(game);
            handler.Request.m_itemId = item.Id;
            handler.Request.m_itemType = (byte)item.Type;
            // BaseWeapon passes its vFrom here, so this position is where the attack starts, not
            // where it lands.
            handler.Request.m_fSpawnPosX = vTarget.x;
            handler.Request.m_fSpawnPosY = vTarget.y;
            handler.Request.m_fSpawnPosZ = vTarget.z;
            // BaseWeapon passes its vTo here, so the direction values are that point's raw
            // coordinates.
            handler.Request.m_fSpawnDirX = vDir.x;
            handler.Request.m_fSpawnDirY = vDir.y;
            handler.Request.m_fSpawnDirZ = vDir.z;
            handler.Request.m_iWeaponId = iWeaponId;
            game.RequestOperation(MMO.Common.Operations.EType.TRY_ATTACK,
                handler, callback, true);

            return handler;
        }
    }

}
