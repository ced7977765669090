using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal WCF hacia el servidor de aplicaciones Kactus:
    // pStServidor es el servidor y su puerto (localhost:8523), pStServicio el nombre del servicio (KAcJefepWCF).
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            // With SecurityMode.None the server endpoint must also use None, or the bindings do
            // not match.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
