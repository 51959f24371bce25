// Stand-in for the CnControls touch-input package: the game's scripts only import its namespace.
namespace CnControls { }
