// Stand-in for the outside NF-e library (NFe.Utils.InformacoesSuplementares): NFC-e consultation URL and QR code, written from WelvaRa's calls.
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DFe.Classes.Flags;
using NFe.Classes;
using NFe.Classes.Informacoes.Identificacao.Tipos;
using NotaFiscal = NFe.Classes.NFe;

namespace NFe.Utils.InformacoesSuplementares
{
    public static class ExtinfNFeSupl
    {
        private static string Portal(NotaFiscal nfe) =>
            nfe.infNFe.ide.tpAmb == TipoAmbiente.Producao ? "http://nfce.sefaz.exemplo" : "http://homologacao.nfce.sefaz.exemplo";

        public static string ObterUrlConsulta(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao) => Portal(nfe) + "/consulta";

        // Texto do QR code da NFC-e. Versão 1: parâmetros da consulta e cHashQRCode (SHA-1 dos parâmetros + CSC).
        // Versão 2: chave|2|tpAmb|idCSC|hash, ou, em contingência off-line, chave|2|tpAmb|dia|vNF|digVal|idCSC|hash.
        // Versão 3: chave|3|tpAmb, ou, off-line, chave|3|tpAmb|dia|vNF|tpIdDest|idDest|assinatura RSA-SHA1 do emitente.
        public static string ObterUrlQrCode(this infNFeSupl supl, NotaFiscal nfe, VersaoQrCode versao, string idCsc, string csc)
        {
            var inf = nfe.infNFe;
            var chave = inf.Id.Substring(3);
            var tpAmb = (int)inf.ide.tpAmb;
            var offLine = inf.ide.tpEmis == TipoEmissao.teOffLine;
            var vNF = inf.total.ICMSTot.vNF.ToString("0.00", CultureInfo.InvariantCulture);
            var dia = inf.ide.dhEmi.ToString("dd");
            var url = Portal(nfe) + "/qrcode?";
            string parametros;
            switch (versao)
            {
                case VersaoQrCode.Versao1:
                    var cDest = inf.dest?.CNPJ ?? inf.dest?.CPF;
                    parametros = $"chNFe={chave}&nVersao=100&tpAmb={tpAmb}" + (cDest == null ? "" : $"&cDest={cDest}") +
                        $"&dhEmi={Hex(inf.ide.ProxyDhEmi)}&vNF={vNF}&vICMS={inf.total.ICMSTot.vICMS.ToString("0.00", CultureInfo.InvariantCulture)}" +
                        $"&digVal={Hex(DigestValue(nfe))}&cIdToken={idCsc.PadLeft(6, '0')}";
                    return url + parametros + "&cHashQRCode=" + Sha1(parametros + csc);
                case VersaoQrCode.Versao2:
                    var token = int.Parse(idCsc).ToString();
                    parametros = offLine ? $"{chave}|2|{tpAmb}|{dia}|{vNF}|{Hex(DigestValue(nfe))}|{token}" : $"{chave}|2|{tpAmb}|{token}";
                    return url + "p=" + parametros + "|" + Sha1(parametros + csc);
                default:
                    if (!offLine)
                        return url + $"p={chave}|3|{tpAmb}";
                    var tpIdDest = inf.dest?.CNPJ != null ? "1" : inf.dest?.CPF != null ? "2" : "";
                    parametros = $"{chave}|3|{tpAmb}|{dia}|{vNF}|{tpIdDest}|{inf.dest?.CNPJ ?? inf.dest?.CPF}";
                    var rsa = (ConfiguracaoServico.Instancia.Certificado ?? throw new InvalidOperationException("Certificado digital não configurado."))
                        .ObterCertificado().GetRSAPrivateKey();
                    return url + "p=" + parametros + "|" + Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(parametros), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            }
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
