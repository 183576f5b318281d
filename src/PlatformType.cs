// the five lanes where a structure's gap can be, from left to right
public enum PlatformType {
	FarLeft = 0,
	Left = 1,
	Center = 2,
	Right = 3,
	FarRight = 4,
}
