// Stand-in for the outside NF-e library (NFe.Classes.Informacoes.Cobranca), written from WelvaRa's calls.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NFe.Classes.Informacoes.Cobranca
{
    public class cobr
    {
        public fat fat { get; set; }
        [XmlElement("dup")] public List<dup> dup { get; set; }
    }

    public class fat
    {
        public string nFat { get; set; }
        public decimal vOrig { get; set; }
        public decimal vDesc { get; set; }
        public decimal vLiq { get; set; }
    }

    public class dup
    {
        public string nDup { get; set; }
        [XmlElement(DataType = "date")] public DateTime dVenc { get; set; }
        public decimal vDup { get; set; }
    }
}
