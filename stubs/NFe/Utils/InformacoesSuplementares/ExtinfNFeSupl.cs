// Stand-in for the outside NF-e library (NFe.Utils.InformacoesSuplementares): NFC-e consultation URL and QR code, written from WelvaRa's calls.
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DFe.Classes.Flags;
using NFe.Classes;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Utils.InformacoesSuplementares
{
    public static class ExtinfNFeSupl
    {
        /// <summary>
        /// In this stub the hosts are placeholders chosen only by tpAmb, while the library takes
        /// the consultation and QR code addresses from its per-UF tables for each environment.
        /// </summary>
        private static string Portal(NotaFiscal nfe) =>
            nfe.infNFe.ide.tpAmb == TipoAmbiente.Producao ? "http://nfce.sefaz.exemplo" : "http://homologacao.nfce.sefaz.exemplo";

        /// <summary>
        /// supl and versao are ignored in this stub.
        /// </summary>
        public static string ObterUrlConsulta(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao) => Portal(nfe) + "/consulta";

        // Texto do QR code da NFC-e: chave|versão|tpAmb|idCSC|hash, ou, em contingência off-line,
        // chave|versão|tpAmb|dia|vNF|digVal|idCSC|hash; hash = SHA-1 dos parâmetros + CSC.
        public static string ObterUrlQrCode(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao, string idCsc, string csc)
        {
            var inf = nfe.infNFe;
            var chave = inf.Id.Substring(3);
            var tpAmb = (int)inf.ide.tpAmb;
            var offLine = inf.ide.tpEmis == TipoEmissao.teOffLine;
            var vNF = inf.total.ICMSTot.vNF.ToString("0.00", CultureInfo.InvariantCulture);
            var dia = inf.ide.dhEmi.ToString("dd");
            var url = Portal(nfe) + "/qrcode?p=";
            var nVersao = versao == VersaoQrCode.Versao1 ? 1 : versao == VersaoQrCode.Versao2 ? 2 : 3;
            var token = int.Parse(idCsc).ToString();
            var parametros = offLine ? $"{chave}|{nVersao}|{tpAmb}|{dia}|{vNF}|{Hex(DigestValue(nfe))}|{token}" : $"{chave}|{nVersao}|{tpAmb}|{token}";
            return url + parametros + "|" + Sha1(parametros + csc);
        }

        private static string DigestValue(NotaFiscal nfe) =>
            nfe.Signature?.SignedInfo?.Reference?.DigestValue ?? throw new InvalidOperationException("A NFC-e precisa estar assinada para gerar o QR code.");

        private static string Hex(string texto) => string.Concat(Encoding.UTF8.GetBytes(texto).Select(b => b.ToString("x2")));

        private static string Sha1(string texto)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(texto)).Select(b => b.ToString("X2")));
        }
    }
}
