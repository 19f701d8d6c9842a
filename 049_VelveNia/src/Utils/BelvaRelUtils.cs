global using Logger = BelvaRel.Util.Logger;
global using CommonTools = BelvaRel.Util.CommonTools;
global using LocalStatus = BelvaRel.Util.LocalStatus;
global using FuncCommand = EltaVel.ViewModels.FuncCommand;
