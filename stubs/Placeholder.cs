// Stand-in assembly for the outside libraries that src/ uses; each folder holds one.
