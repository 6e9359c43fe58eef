// MathNet.Spatial's Angle has the shape the engine's callers use (FromDegrees, FromRadians,
// Degrees, Radians and the operators), so the engine takes it under its plain name.
global using Angle = MathNet.Spatial.Units.Angle;
