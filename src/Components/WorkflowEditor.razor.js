// Resolves when the animations of the element's ancestors have ended, such as the opening of a
// dialog around it.
export function animationsFinished(element) {
    return Promise.allSettled(document.getAnimations().filter(x => x.effect?.target?.contains(element)).map(x => x.finished));
}
