// Stand-in for the Garter portal SDK's GarterProtection namespace: the game's scripts only import it.
namespace GarterProtection { }
