/*
 * Enumerations that select a path table's kind, spline timing, coordinate frame, dimension count
 * and curve polynomial order for the path-editor models.
 */
using SyreLio.GmasScriptManager.Model;
using System.Windows;

namespace SyreLio.PathEditor.Model
{
  public enum TableTypeEnum { PositionVelocityTime, PositionTime, Position, PathSimulation }
  public enum PT_SplineTypeEnum { VariableTime, FixedTime }
  public enum P_SplineTypeEnum { ConstantVel, ConstantVel_NP }
  public enum CoordinateSystemEnum { ACS, MCS, PCS }
  public enum DimensionsEnum { D1, D2, D3 }
  public enum CurveStyleEnum { Polynomic3, Polynomic5 }
}
