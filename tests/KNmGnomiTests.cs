using System;
using System.Runtime.InteropServices;
using KNmGnomiBD;
using Xunit;

namespace KNmGnomiBD.Tests
{
    public class KNmGnomiTests
    {
        [Fact]
        public void CallBeforeSetAppserverFailsAsCOMException()
        {
            IKNmGnomi client = new KNmGnomi();
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void GenericGivenNeitherArrayNorDBNullThrowsInvalidCastUnwrapped()
        {
            IKNmGnomi client = new KNmGnomi();
            object dataOut;
            Assert.Throws<InvalidCastException>(() => client.Generic("x", out dataOut));
        }
    }
}
