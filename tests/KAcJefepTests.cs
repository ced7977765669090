using System;
using KAcJefepBD;
using Xunit;

namespace KAcJefepBD.Tests
{
    public class KAcJefepTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture servidor;

        public KAcJefepTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ConectaEIngresa()
        {
            KAcJefep k = ServidorFixture.Conectar(servidor.Puerto);
            object o;
            string error;
            Assert.Equal(0, k.ProgramLogin(new object[] { "usuario", "clave" }, out o, out error));
            Assert.Equal(new object[] { "usuario" }, (object[])o);
            Assert.Equal(1, k.ProgramLogin(new object[] { "usuario", "" }, out o, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }
    }
}
