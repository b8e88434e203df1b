using MMO.Common;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Client side of one operation call: the request sent and the response the server fills.
    /// </summary>
    public abstract class ClBaseOperationHandler<TRequest, TResponse> : IOperationHandler
    {
        public TRequest Request
        {
            get;
            private set;
        }
        public TResponse Response
        {
            get;
            private set;
        }

        protected ClBaseOperationHandler(TRequest request, TResponse response)
        {
            Request = request;
            Response = response;
        }

        public abstract EOpRet OnStart();

        public object GetRequest()
        {
            return Request;
        }

        public object GetResponse()
        {
            return Response;
        }
    }
}
