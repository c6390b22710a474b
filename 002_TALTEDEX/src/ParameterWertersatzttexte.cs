/*
 * Pairs one parameter id with its list of substitution texts. Wertersatztexte keeps a list of
 * these, writes it to XML and rebuilds its lookup from it.
 */
using System.Collections.Generic;

public class ParameterWertersatzttexte
{    
    private ushort _ParaId;

    private List<Wertersatztext> _Wertersatztexte;

    public ParameterWertersatzttexte()
    {
        _Wertersatztexte = new List<Wertersatztext>();
    }

    public ushort ParaId
    {
        get { return _ParaId; }
        set { _ParaId = value; }
    }

    public List<Wertersatztext> Wertersatztexte
    {
        get { return _Wertersatztexte; }
        set { _Wertersatztexte = value;}
    }

    public override string ToString()
    {
        return "P[" + _ParaId.ToString() + "]";
    }
}
