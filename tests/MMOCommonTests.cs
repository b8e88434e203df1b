/*
 * Checks MMO.Common's wire helpers. Requests and responses are converted to a parameter table and
 * back with ParamTable. Data.WriteData output is turned into a typed handler by Data.ReadData
 * through an IEventDataDb, and that handler runs only on Exec. String.Hash is checked to be
 * deterministic.
 */
using System.Collections;
using System.Collections.Generic;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using Xunit;

public class MMOCommonTests
{
    [Fact]
    public void LoginCrossesTheParameterTable()
    {
        var request = new Login.Request { m_strLogin = "tank", m_loginFrom = (byte)Login.ELoginFrom.Registration, m_bCreateIfNotFund = true };
        // m_strProtocolId is never set on the request, yet it reads back as Login.PROTOCOL_ID, so
        // the request supplies it by default.
        var readRequest = ParamTable.FromTable<Login.Request>(ParamTable.ToTable(request));
        Assert.Equal("tank", readRequest.m_strLogin);
        Assert.Equal((byte)Login.ELoginFrom.Registration, readRequest.m_loginFrom);
        Assert.True(readRequest.m_bCreateIfNotFund);
        Assert.Equal(Login.PROTOCOL_ID, readRequest.m_strProtocolId);

        var response = new Login.Response { m_eLoginType = ELoginType.VERSION_BAD, m_iGolds = 7 };
        response.m_vehicles[3] = 1;
        var table = ParamTable.ToTable(response);
        // The entry under key 0 is stored as a byte in the table, and still reads back as the enum
        // below.
        Assert.IsType<byte>(table[0]);
        var readResponse = ParamTable.FromTable<Login.Response>(table);
        Assert.Equal(ELoginType.VERSION_BAD, readResponse.m_eLoginType);
        Assert.Equal(7, readResponse.m_iGolds);
        // Dictionary fields survive the round trip entry by entry.
        Assert.Equal(1, readResponse.m_vehicles[3]);
    }

    /// <summary>
    /// Maps only RC2CL_JOIN_GAME to a handler and returns null for every other type.
    /// </summary>
    class Db : IEventDataDb
    {
        public Rc2Cl_JoinGame m_joined;

        public IEventHandler Instance(EDataType type)
        {
            if (type == EDataType.RC2CL_JOIN_GAME)
            {
                return new EventHandler<Rc2Cl_JoinGame>(d => m_joined = d);
            }
            return null;
        }
    }

    [Fact]
    public void ReadDataBuildsTheMappedHandlerOnly()
    {
        var db = new Db();
        var handler = Data.ReadData(db, Data.WriteData(EDataType.RC2CL_JOIN_GAME, new Rc2Cl_JoinGame { m_host = "h:1", m_levelName = "Level" }));
        // ReadData only builds the handler; the data reaches m_joined when Exec runs.
        handler.Exec();
        Assert.Equal("h:1", db.m_joined.m_host);
        Assert.Equal("Level", db.m_joined.m_levelName);
        // A type the db does not map yields null instead of a handler.
        Assert.Null(Data.ReadData(db, Data.WriteData(EDataType.KILL, new Kill())));
    }

    [Fact]
    public void HashIsStableAndDistinct()
    {
        Assert.Equal(MMO.Common.Utils.String.Hash("secret"), MMO.Common.Utils.String.Hash("secret"));
        Assert.NotEqual(MMO.Common.Utils.String.Hash("secret"), MMO.Common.Utils.String.Hash("secret2"));
        Assert.NotEqual("secret", MMO.Common.Utils.String.Hash("secret"));
    }
}
