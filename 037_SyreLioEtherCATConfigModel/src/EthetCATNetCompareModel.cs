/*
 * Holds the data for a network comparison: the config tool model, a selection, and a
 * DifferenceList that stays null until something assigns it.
 */
using System.Collections.Generic;

namespace SyreLio.EtherCATConfig.Model
{
  public class EthetCATNetCompareModel
  {
    private EtherCATConfigToolModel etherCATConfigToolModel;
    private Accept _selectlist;
    public Dictionary<string, string> DifferenceList;

    public EtherCATConfigToolModel EtherCATConfigToolModel
    {
      get { return etherCATConfigToolModel; }
      set { etherCATConfigToolModel = value; }
    }

    public Accept Selectlist
    {
      get { return _selectlist; }
      set { _selectlist = value; }
    }
  }
}
