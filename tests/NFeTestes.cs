using System.IO;
using System.Linq;
using GENOMA.Dal;
using Xunit;

namespace WelvaRa.Tests
{
    public class NFeTestes
    {
        public NFeTestes() => Ambiente.Preparar();

        [Fact]
        public void EmitirNFeAutorizaEGravaNaBase()
        {
            var doc = Ambiente.NovoDocumento();
            new BriviliaNFeNFCe(doc).EmitirNF();

            var ret = Ambiente.Retornos.Last();
            Assert.True(ret.Codigo == 100, string.Join("\n", Ambiente.Logs));
            Assert.Equal("AU", Banco.Escalar("SELECT status FROM documentosfiscais WHERE iddfiscal = ?", doc.idDFiscal));
        }
    }
}
