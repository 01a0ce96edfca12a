// The components use the Topos5 types unqualified.
global using Topos5;
