// Missing from the project, written from its callers (the misspelling is theirs): a transition step.
public delegate void OnTrasitionDelegate();
