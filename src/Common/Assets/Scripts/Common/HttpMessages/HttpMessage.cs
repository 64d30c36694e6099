namespace Common.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// A message to the game server: the request data sent, and the type of the response data it
    /// answers with. The server knows the message by its name, the class name without "Message".
    /// </summary>
    public abstract class HttpMessage<TRequest, TResponse>
        where TRequest : IBinarySerializable, new()
        where TResponse : IBinarySerializable, new()
    {
        protected HttpMessage(TRequest request)
        {
            Request = request;
        }

        public TRequest Request { get; private set; }

        public string MessageName
        {
            get
            {
                var typeName = GetType().Name;
                return typeName.EndsWith("Message") ? typeName.Substring(0, typeName.Length - "Message".Length) : typeName;
            }
        }
    }
}
