// A transition step.
public delegate void OnTrasitionDelegate();
