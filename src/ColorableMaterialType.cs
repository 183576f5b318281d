// index into StageGeneration's toFogColorsMats
public enum ColorableMaterialType {
	Brightener = 0,
}
