/*
 * Builds MDF-e models for the tests. Novo fills a GenomaMDFe with fresh numbers from
 * Ambiente.NovoNumero and an emission one minute back, cut to whole seconds. Autorizado sends such
 * a model through BriviliaMDFe and copies the returned protocol and date onto it. That step reads
 * the last entry of Ambiente.Retornos, so Enviar must report its result through DFeEventHub for
 * Autorizado to work.
 */
using System;
using System.Linq;
using GENOMA.Modelos;

namespace WelvaRa.Tests
{
    /// <summary>
    /// Um MDF-e como o ERP o monta: veículo próprio com reboque de terceiro, um condutor, percurso, seguro e duas NF-e.
    /// </summary>
    public static class MDFeDados
    {
        /// <summary>
        /// One shared instance per state, reused by the state, city, vehicle and trailer fields.
        /// </summary>
        private static readonly EstadoModel SP = new() { idEstado = "SP", codEstado = 35 }, RJ = new() { idEstado = "RJ", codEstado = 33 };
        private static Cidade Cidade(long ibge, string nome, EstadoModel uf) => new() { codCidade = new CodigoCidade { CodigoIBGE = ibge }, Descricao = nome, Estado = uf };

        public static GenomaMDFe Novo()
        {
            var emissao = DateTime.Now.AddMinutes(-1);
            emissao = emissao.AddTicks(-(emissao.Ticks % TimeSpan.TicksPerSecond));
            return new GenomaMDFe
            {
                Serie = 1, Numero = Ambiente.NovoNumero(), Emissao = emissao, Status = "MF",
                TpAmb = AmbienteMDFe.Homologacao, TpEmit = TipoEmitenteMDFe.PrestadorServicoTransporte,
                EstadoCarreg = SP, EstadoDescar = RJ, CidadeCarreg = Cidade(3550308, "SAO PAULO", SP),
                Percursos = [new MDFePercursos { UF = new EstadoModel { idEstado = "MG", codEstado = 31 } }],
                Veiculo = new VeiculoMDFe { Placa = "ABC1D23", RENAVAM = "12345678901", UF = SP, Tara = 8000, CapacidadeKG = 20000, CapacidadeM3 = 60, TipoRodado = 3, TipoCarroceria = 0, RNTRC = 12345678 },
                Reboque = new VeiculoMDFe
                {
                    Placa = "XYZ9A87", UF = RJ, Tara = 6000, CapacidadeKG = 25000, CapacidadeM3 = 80, TipoCarroceria = 2,
                    xNaoProprio = true, CPFCNPJ = "529.982.247-25", Nome = "JOSE DO REBOQUE", RNTRC = 87654321, IE = "ISENTO", IEUF = RJ, tpProp = 1
                },
                Condutores = [new MDFeCondutores { CPF = "111.444.777-35", Nome = "MOTORISTA DE TESTE" }],
                Seguro = new SeguroMDFe { RespSeg = 1, CNPJResp = "11.222.333/0001-81", XSeg = "SEGURADORA EXEMPLO", CNPJXSeg = "11.444.777/0001-61", NApol = "123456", Averbacoes = ["0001"] },
                tpCarga = 5, xProd = "MERCADORIAS EM GERAL", NCM = 84713012, CEPLocalCarrega = "01001000", CEPLocalDescarrega = "20010000",
                Itens = [.. new[] { 0, 1 }.Select(i => new MDFeItem
                {
                    ChaveNFe = Ambiente.Chave(55, 1, Ambiente.NovoNumero(), emissao, 1, 1), Cidade = Cidade(3304557, "RIO DE JANEIRO", RJ),
                    ValorTotal = 1500m + i, PesoBruto = 250.5m
                })]
            };
        }

        /// <summary>Envia o MDF-e e guarda no modelo o protocolo devolvido pelo DFeEventHub, como o ERP faz.</summary>
        public static GenomaMDFe Autorizado()
        {
            // Autorizado needs a fresh model with a new number each call, so tests can authorise
            // several MDF-e independently.
            var mf = Novo();
            new BriviliaMDFe(mf).Enviar();
            // Takes the last return, so an earlier entry left in Retornos in the same test does
            // not matter.
            var ret = Ambiente.Retornos.Last();
            // A code other than 100 fails with every logged message joined, so the SEFAZ replies
            // show in the test output.
            if (ret.Codigo != 100) throw new Exception(string.Join("\n", Ambiente.Logs));
            // Enviar does not fill these two fields from the return here; the tests rely on this
            // copy.
            mf.ProtAutorizacao = ret.Protocolo;
            mf.AutorizacaoData = ret.Data;
            return mf;
        }
    }
}
