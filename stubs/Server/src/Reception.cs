// Stand-in for the game's servers (reception): plain working replacement, not the product's server code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;

namespace Server
{
    public class Account
    {
        public int m_iId;
        public string m_strLogin;
        public string m_strPasswordHash;
        public string m_strEmail;
        public string m_strName;
        public int m_iGolds;
        public int m_iXp;
        public Dictionary<int, int> m_vehicles = new Dictionary<int, int>();
        public HashSet<string> m_adsTokens = new HashSet<string>();
        public string m_strSaleToken;
        public int m_iSaleVehicleId;
    }

    /// <summary>
    /// What a connection token tells the game server: the account and the vehicle of the last game request.
    /// </summary>
    public class Ticket
    {
        public Account m_account;
        public int m_iVehicleId = 2;
    }

    public class Reception
    {
        const int DEFAULT_VEHICLE = 2;
        const int RANDOM_PRICE = 100;
        const int ADS_GIFT = 50;

        ServerOptions m_options;
        PhotonServer m_server;
        List<Account> m_accounts = new List<Account>();
        Dictionary<string, Ticket> m_tickets = new Dictionary<string, Ticket>();
        HashSet<string> m_orders = new HashSet<string>();
        int m_iNextItemId;
        Random m_random = new Random();
        Action m_after;

        public Game Game { get; set; }

        public Reception(ServerOptions options)
        {
            m_options = options;
        }

        public int Start()
        {
            m_server = new PhotonServer(m_options.ReceptionPort);
            m_server.OnPeerConnected = peer =>
            {
                if (peer.ApplicationName != "MMOReseption")
                {
                    peer.Disconnect();
                }
            };
            m_server.OnOperationRequest = OnRequest;
            m_server.Start();
            return m_server.Port;
        }

        public void Stop()
        {
            m_server.Stop();
        }

        public void Service()
        {
            m_server.Service();
        }

        public Ticket FindTicket(string token)
        {
            Ticket ticket;
            return token != null && m_tickets.TryGetValue(token, out ticket) ? ticket : null;
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        static void Send(ServerPeer peer, EDataType type, object data)
        {
            peer.SendEvent((byte)type, Data.WriteData(type, data));
        }

        void OnRequest(ServerPeer peer, byte code, Dictionary<byte, object> p)
        {
            Account account = peer.UserData as Account;
            object response = null;
            m_after = null;
            switch ((EType)code)
            {
                case EType.LOGIN: response = OnLogin(peer, ParamTable.FromTable<Login.Request>(p)); break;
            }
            if (account != null)
            {
                switch ((EType)code)
                {
                    case EType.TRY_BUY_VEHICLE: response = OnBuyVehicle(account, ParamTable.FromTable<TryBuyVehicle.Request>(p)); break;
                    case EType.CL2RC_START_REVARDED_ADS: response = OnStartAds(account); break;
                    case EType.CL2RC_FINISH_REVARDED_ADS: response = OnFinishAds(account, ParamTable.FromTable<Cl2Rc_FinishRevardedAds.Request>(p)); break;
                    case EType.CL2RC_TRY_CHANGE_NAME: response = OnChangeName(account, ParamTable.FromTable<Cl2Rc_TryChangeName.Request>(p)); break;
                    case EType.CL2SV_BUY_GOLDS: response = OnBuyGolds(account, ParamTable.FromTable<Cl2Sv_BuyGolds.Request>(p)); break;
                    case EType.GAME_REQUEST: response = OnGameRequest(peer, account, ParamTable.FromTable<GameRequest.Request>(p)); break;
                }
            }
            if (response == null)
            {
                peer.SendOperationResponse(code, (short)ReturnCode.InvalidOperation, new Dictionary<byte, object>());
                return;
            }
            peer.SendOperationResponse(code, (short)ReturnCode.OK, ParamTable.ToTable(response));
            if (m_after != null)
            {
                m_after();
            }
        }

        Account NewAccount(string login, string password, string email)
        {
            Account account = new Account();
            account.m_iId = m_accounts.Count + 1;
            account.m_strLogin = login;
            account.m_strPasswordHash = MMO.Common.Utils.String.Hash(password);
            account.m_strEmail = email;
            account.m_strName = login;
            account.m_iGolds = m_options.StartGold;
            account.m_vehicles[++m_iNextItemId] = DEFAULT_VEHICLE;
            m_accounts.Add(account);
            return account;
        }

        Login.Response OnLogin(ServerPeer peer, Login.Request req)
        {
            Login.Response res = new Login.Response();
            res.m_eLoginType = ELoginType.LOGIN_OR_PASSWORD_INVALID;
            if (req.m_strProtocolId != m_options.ProtocolId)
            {
                res.m_eLoginType = ELoginType.VERSION_BAD;
                return res;
            }
            if (string.IsNullOrEmpty(req.m_strLogin))
            {
                return res;
            }
            Account account = m_accounts.FirstOrDefault(a => a.m_strLogin == req.m_strLogin);
            switch ((Login.ELoginFrom)req.m_loginFrom)
            {
                case Login.ELoginFrom.Passw:
                    if (account != null && account.m_strPasswordHash != MMO.Common.Utils.String.Hash(req.m_strPassword))
                    {
                        account = null;
                    }
                    else if (account == null && req.m_bCreateIfNotFund)
                    {
                        account = NewAccount(req.m_strLogin, req.m_strPassword, req.m_strEmail);
                    }
                    break;
                case Login.ELoginFrom.Registration:
                    account = account == null ? NewAccount(req.m_strLogin, req.m_strPassword, req.m_strEmail) : null;
                    break;
                case Login.ELoginFrom.GC:
                    if (account == null)
                    {
                        account = NewAccount(req.m_strLogin, null, req.m_strEmail);
                    }
                    break;
            }
            if (account == null)
            {
                return res;
            }

            peer.UserData = account;
            string token = NewToken();
            m_tickets[token] = new Ticket { m_account = account };
            res.m_eLoginType = ELoginType.LOGINED;
            res.m_iAccontId = account.m_iId;
            res.m_strConnectionToken = token;
            res.m_iGolds = account.m_iGolds;
            res.m_xp = account.m_iXp;
            res.m_strUserName = account.m_strName;
            foreach (KeyValuePair<int, int> item in account.m_vehicles)
            {
                res.m_vehicles[item.Key] = item.Value;
            }
            if (m_options.SaleVehicleId != 0)
            {
                account.m_strSaleToken = NewToken();
                account.m_iSaleVehicleId = m_options.SaleVehicleId;
                m_after = () => Send(peer, EDataType.RC2CL_START_SALE, new Rc2Cl_StartSale { m_saleToken = account.m_strSaleToken, m_vehicleId = account.m_iSaleVehicleId });
            }
            return res;
        }

        TryBuyVehicle.Response OnBuyVehicle(Account account, TryBuyVehicle.Request req)
        {
            TryBuyVehicle.Response res = new TryBuyVehicle.Response();
            int iVehicleId;
            if (req.m_iVehicleId == -1)
            {
                List<int> all = StaticDb.Instance.vehicle.Values.Where(v => v.can_random_buy.Value != 0).Select(v => v.id.Value).ToList();
                List<int> fresh = all.Where(id => !account.m_vehicles.ContainsValue(id)).ToList();
                List<int> pool = fresh.Count > 0 ? fresh : all;
                if (account.m_iGolds < RANDOM_PRICE || pool.Count == 0)
                {
                    return res;
                }
                iVehicleId = pool[m_random.Next(pool.Count)];
                account.m_iGolds -= RANDOM_PRICE;
            }
            else
            {
                bool bSale = !string.IsNullOrEmpty(req.m_strSaleToken);
                if (!StaticDb.Instance.vehicle.ContainsKey(req.m_iVehicleId)
                    || account.m_vehicles.ContainsValue(req.m_iVehicleId)
                    || string.IsNullOrEmpty(req.m_strOrder) || string.IsNullOrEmpty(req.m_strTransaction)
                    || m_orders.Contains(req.m_strOrder)
                    || (bSale && (req.m_strSaleToken != account.m_strSaleToken || req.m_iVehicleId != account.m_iSaleVehicleId)))
                {
                    return res;
                }
                m_orders.Add(req.m_strOrder);
                if (bSale)
                {
                    account.m_strSaleToken = null;
                }
                iVehicleId = req.m_iVehicleId;
            }
            res.m_bSuccess = true;
            res.m_iItemId = ++m_iNextItemId;
            res.m_iVehicleId = iVehicleId;
            account.m_vehicles[res.m_iItemId] = iVehicleId;
            res.m_iGolds = account.m_iGolds;
            return res;
        }

        Cl2Rc_StartRevardedAds.Response OnStartAds(Account account)
        {
            Cl2Rc_StartRevardedAds.Response res = new Cl2Rc_StartRevardedAds.Response();
            res.m_token = NewToken();
            account.m_adsTokens.Add(res.m_token);
            res.m_bSuccess = true;
            return res;
        }

        Cl2Rc_FinishRevardedAds.Response OnFinishAds(Account account, Cl2Rc_FinishRevardedAds.Request req)
        {
            Cl2Rc_FinishRevardedAds.Response res = new Cl2Rc_FinishRevardedAds.Response();
            if (req.m_token != null && account.m_adsTokens.Remove(req.m_token))
            {
                account.m_iGolds += ADS_GIFT;
                res.m_bSuccess = true;
            }
            res.m_iGolds = account.m_iGolds;
            return res;
        }

        Cl2Rc_TryChangeName.Response OnChangeName(Account account, Cl2Rc_TryChangeName.Request req)
        {
            Cl2Rc_TryChangeName.Response res = new Cl2Rc_TryChangeName.Response();
            string name = (req.m_strName ?? "").Trim();
            if (name.Length > 0 && !m_accounts.Any(a => a != account && a.m_strName == name))
            {
                account.m_strName = name;
                res.m_bSuccess = true;
            }
            return res;
        }

        Cl2Sv_BuyGolds.Response OnBuyGolds(Account account, Cl2Sv_BuyGolds.Request req)
        {
            Cl2Sv_BuyGolds.Response res = new Cl2Sv_BuyGolds.Response();
            if (req.m_iCount > 0 && !string.IsNullOrEmpty(req.m_strOrder) && !string.IsNullOrEmpty(req.m_strSignature) && m_orders.Add(req.m_strOrder))
            {
                account.m_iGolds += req.m_iCount;
                res.m_bSuccess = true;
            }
            res.m_iGolds = account.m_iGolds;
            return res;
        }

        GameRequest.Response OnGameRequest(ServerPeer peer, Account account, GameRequest.Request req)
        {
            GameRequest.Response res = new GameRequest.Response();
            if (req.m_iVehicleId != DEFAULT_VEHICLE && !account.m_vehicles.ContainsValue(req.m_iVehicleId))
            {
                return res;
            }
            foreach (Ticket ticket in m_tickets.Values.Where(t => t.m_account == account))
            {
                ticket.m_iVehicleId = req.m_iVehicleId;
            }
            res.m_bSuccess = true;
            m_after = () => Send(peer, EDataType.RC2CL_JOIN_GAME, new Rc2Cl_JoinGame { m_host = "127.0.0.1:" + Game.Port, m_levelName = m_options.Level });
            return res;
        }
    }
}
