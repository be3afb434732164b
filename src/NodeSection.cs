namespace Custom.CTools
{
    /// <summary>
    /// Indices into a platform's edge points, as BasePlataform.EdgePoint takes them.
    /// </summary>
    public static class NodeSection
    {
        // Second point of the walkable top edge.
        public const int Top = 1;
    }
}
